namespace Vo
{
    /// <summary>
    /// The studio's social links that the main menu can open.
    /// </summary>
    public enum SocialLink
    {
        Twitter,
        Discord
    }
}
