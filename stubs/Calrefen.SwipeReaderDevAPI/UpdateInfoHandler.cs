// Stand-in for the outside library Calrefen.SwipeReaderDevAPI: the SWIG-shaped callback types (see README).
namespace Calrefen.SwipeReaderDevAPI
{
    /// <summary>Opaque native pointer handed through to OnEvent.</summary>
    public class SWIGTYPE_p_void
    {
        internal SWIGTYPE_p_void()
        {
        }
    }

    /// <summary>Receives the progress of a firmware update; subclasses override OnEvent.</summary>
    public class UpdateInfoHandler
    {
        public virtual int OnEvent(int nCurrentLine, int nLines, int finished, int success, SWIGTYPE_p_void optional)
        {
            return finished;
        }
    }
}
