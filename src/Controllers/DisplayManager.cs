using UnityEngine;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Owns the dialog windows, each a child object named after its view.
    /// </summary>
    public class DisplayManager : MonoBehaviour
    {
        public MonoBehaviour ShowDialogView(string viewName)
        {
            var dialog = transform.Find(viewName);
            if (dialog == null)
            {
                return null;
            }
            dialog.gameObject.SetActive(true);
            return dialog.GetComponent<MonoBehaviour>();
        }
    }
}
