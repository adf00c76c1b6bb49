// Stand-in for the PLM client library (the server cannot be had here): the events its dialogs raise.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace _3DExp
{
    // The caller names this enum in lower case.
#pragma warning disable CS8981
    /// <summary>
    /// What the user asked for in one of the dialogs.
    /// </summary>
    public enum id
    {
        eAppCloseEvent,
        eLogoffEvent,
        eLoginEvent,
        eSearchEvent,
        eOpenButtonEvent,
        eForgotEvent,
        eSaveEvent,
        eDeleteEvent
    }
#pragma warning restore CS8981

    public delegate void ThreeDExpEventHandler(object sender, ThreeDExpEventArgs e);

    public class ThreeDExpEventArgs : EventArgs
    {
        internal ThreeDExpEventArgs(id iD, params string[] args)
        {
            ID = iD;
            Args = new Collection<string>(args.ToList());
        }

        public id ID { get; }

        /// <summary>
        /// The values the dialog sends with the event, in the order the receiver reads them.
        /// </summary>
        public Collection<string> Args { get; }
    }
}
