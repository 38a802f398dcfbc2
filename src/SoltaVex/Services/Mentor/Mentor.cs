using SoltaVex.Core;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// The game's analytics; with no analytics backend here, each event goes to the log.
    /// </summary>
    public class Mentor
    {
        private static Mentor _instance;

        public static Mentor Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Mentor();
                }
                return _instance;
            }
        }

        public void SendEvent(MentorUIEvent uiEvent)
        {
            Debug.Log("Mentor event: " + uiEvent.name + ", " + uiEvent.source + ", " + uiEvent.value);
        }
    }
}
