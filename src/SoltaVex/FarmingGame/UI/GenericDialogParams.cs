/*
 * Text for a dialog's title, content and button, which DialogUtil writes to the log.
 */
namespace SoltaVex.FarmingGame.UI
{
    public class GenericDialogParams
    {
        public string titleTextId;
        public string contentTextId;
        public string buttonTextId;
    }
}
