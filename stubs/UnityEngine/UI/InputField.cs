// Stand-in for Unity's UI (UnityEngine.UI.InputField): not Unity's code, only the text the chat reads and sets.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; }
    }
}
