// Stands in for Unity's UnityEngine.SceneManagement (only the namespace is named by src; scenes load via Application.LoadLevel).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
