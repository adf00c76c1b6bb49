/*
 * Builds the panel by creating its view model with a reference back to this control and setting it
 * as the data context, logging any construction failure instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Xml.Serialization;
using Microsoft.Win32;
using edLib.ViewModels;

namespace edLib.Views;

public partial class Animations : UserControl
{
    public AnimationsVM AnimationsVM { get; }
    public Animations()
    {
        try
        {
            InitializeComponent();
            AnimationsVM = new AnimationsVM(this);
            this.DataContext = AnimationsVM;
        }
        catch (Exception e)
        {
            // If construction throws, AnimationsVM may stay null, and the error is logged only
            // when IsRemote is false.
            if (BaseWindow.IsRemote is false)
                EventLog.WriteEntry("eDrawings.Views.Animations", e.ToString(), EventLogEntryType.Error);
        }
    }
}
