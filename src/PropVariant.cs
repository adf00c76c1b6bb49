using System;
using System.Runtime.InteropServices;

namespace edLib
{
    /// <summary>
    /// A PropVariant class that holds a string value
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public sealed class PropVariant : IDisposable
    {
        [FieldOffset(0)]
        private ushort valueType;//This is actually a VarEnum, but must be a ushort for the structure layout to work.

        /// <summary>
        /// The value type sits at offset 0; native code reads the string pointer at offset 8.
        /// </summary>
        [FieldOffset(8)]//Keep at 8, the value pointer must sit at this offset.
        private IntPtr ptr;

        #region Properties

        public VarEnum VarType
        {
            get { return (VarEnum)this.valueType; }
            set { this.valueType = (ushort)value; }
        }

        /// <summary>
        /// True when the type is 0 (VT_EMPTY) or 1 (VT_NULL), so a default-constructed instance
        /// counts as empty.
        /// </summary>
        public bool IsNullOrEmpty
        {
            get { return !(this.VarType != VarEnum.VT_EMPTY && this.VarType != VarEnum.VT_NULL); }
        }

        public string Value
        {
            // Returns null when no pointer has been set.
            get { return Marshal.PtrToStringUni(this.ptr); }
        }

        #endregion

        #region Constructor

        public PropVariant()
        {

        }

        /// <summary>
        /// A null string is rejected; the text is copied into COM task memory as UTF-16 and tagged
        /// VT_LPWSTR.
        /// </summary>
        public PropVariant(string value)
        {
            if (value == null)
            {
                throw new ArgumentException("Failed to set value.");
            }

            this.valueType = (ushort)VarEnum.VT_LPWSTR;
            this.ptr = Marshal.StringToCoTaskMemUni(value);
        }

        #endregion

        #region Destructor

        ~PropVariant()
        {
            this.Dispose();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Frees the string copy; freeing a zero pointer does nothing.
            Marshal.FreeCoTaskMem(this.ptr);
            this.ptr = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
