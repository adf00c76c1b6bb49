/*
 * Pairs a format GUID with an integer property id in a sequential, 4-byte-packed layout so the
 * struct can be passed to native code; either constructor fills both fields.
 */
using System;
using System.Runtime.InteropServices;

namespace edLib
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PropKey
    {
        public Guid formatId;
        public Int32 propId;

        public Guid FormatId
        {
            get { return this.formatId; }
        }

        public Int32 PropertyId
        {
            get { return this.propId; }
        }

        #region Constructors

        public PropKey(Guid formatId, Int32 propertyId)
        {
            this.formatId = formatId;
            this.propId = propertyId;
        }

        public PropKey(String formatId, Int32 propertyId)
        {
            // new Guid throws on a null or malformed string.
            this.formatId = new Guid(formatId);
            this.propId = propertyId;
        }

        #endregion
    }
}
