// Stand-in for TextMeshPro: the scripts only import its namespace, so one empty type is enough.
namespace TMPro
{
    public class TextMeshProUGUI
    {
    }
}
