namespace SoltaVex.Engine
{
    /// <summary>
    /// A part of the app that AppManagerGame starts and stops.
    /// </summary>
    public interface IAppSubSystem
    {
        void Initialize();
        void Dispose();
    }
}
