/*
 * One analytics event whose name, source and value are fixed when it is made; Mentor.SendEvent
 * logs them, for example videoAdStarted, MoPub, 5_coins.
 */
namespace SoltaVex.Services.Mentor
{
    public class MentorUIEvent
    {
        public readonly string name;
        public readonly string source;
        public readonly string value;

        public MentorUIEvent(string name, string source, string value)
        {
            this.name = name;
            this.source = source;
            this.value = value;
        }
    }
}
