// Stand-in for an Outlook collection (see OutlookApplication): walked with GetFirst and GetNext.
using System.Collections.Generic;

namespace DesktopPrograms.Outlook
{
    public class OutlookCollection<T> : List<T> where T : class
    {
        private int _position;

        public T GetFirst()
        {
            _position = 0;
            return GetNext();
        }

        public T GetNext()
        {
            return _position < Count ? this[_position++] : null;
        }
    }
}
