// Stand-in for TextMesh Pro's TextMeshProUGUI (the package is not available here).
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
