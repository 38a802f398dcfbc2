using SoltaVex.Core;

namespace SoltaVex.FarmingGame.UI
{
    public static class DialogUtil
    {
        /// <summary>
        /// Shows the dialog; with no UI prefabs here, its title, content and button go to the log.
        /// </summary>
        public static void ShowDialog(GenericDialogParams dialogParams)
        {
            Debug.Log("Dialog: " + dialogParams.titleTextId + " / " + dialogParams.contentTextId + " / " + dialogParams.buttonTextId);
        }
    }
}
