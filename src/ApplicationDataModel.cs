/*
 * Builds the window's numbered list of recent files and a command that reopens a chosen entry. The
 * constructor stores the window and fills the list at once, showing or collapsing the window's
 * RecentDocs element depending on whether any entry was kept. The command sends the entry's text
 * to the window's OpenFileCallback, with the read-only flag read from the application options.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace edLib
{
    public class ApplicationDataModel
    {
        BaseWindow m_MainWindow;
        private List<RecentFileViewModel> _recentFiles;
        private ICommand _importRecentItemCommand;
        private RecentFileViewModel fileview;


        public List<RecentFileViewModel> RecentFiles
        {
            get
            {
                return _recentFiles;
            }
        }
        /// <summary>
        /// Opent een file uit de recent document lijst.
        /// </summary>
        public ICommand ImportRecentItemCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _importRecentItemCommand ?? (_importRecentItemCommand = new RelayCommand(ImportRecentItemCommandExecuted));
            }
        }
        private void ImportRecentItemCommandExecuted(object parameter)
        {
            // Convert.ToBoolean turns any nonzero option value into true, so the file then opens
            // read-only.
            int rv = MultipleInstanceSDIApplication.CurrentApplication.edwapp.GetOptions().GetOptionInt("Open files read-only");
            // A null parameter throws here, because ToString is called on it.
            m_MainWindow.OpenFileCallback(parameter.ToString(), true, Convert.ToBoolean(rv), false, 0);
        }

        public RecentFileViewModel FileView
        {
            get
            {
                return fileview;
            }
            set
            {
                fileview = value;
            }
        }

        public void UpdateListOfRecentFiles()
        {
            int i = 0;
            // Each call builds a new list, so a reference taken from RecentFiles earlier still
            // holds the old entries.
            _recentFiles = new List<RecentFileViewModel>();
            foreach (string recentfile in m_MainWindow.docs.RecentDocuments)
            {
                string recentfileupper = recentfile.ToUpper();

                // For a render system, only paths whose upper-case form contains .SLDASM or
                // .SLDPRT anywhere are kept; otherwise every path is kept.
                if (!m_MainWindow.DocProps.is_rendersystem ||
                    recentfileupper.Contains(".SLDASM") ||
                    recentfileupper.Contains(".SLDPRT"))
                {
                    // Numbering starts at 1 and skipped paths use no number: three paths with the
                    // middle one dropped become 1 and 2.
                    i += 1;
                    fileview = new RecentFileViewModel(i, recentfile);
                    _recentFiles.Add(fileview);
                }
            }
            if (i == 0)
            {
                m_MainWindow.RecentDocs.Visibility = Visibility.Collapsed;
            }
            else
            {
                m_MainWindow.RecentDocs.Visibility = Visibility.Visible;
            }
        }

        public ApplicationDataModel(BaseWindow window)
        {
            m_MainWindow = window;
            UpdateListOfRecentFiles();
        }
    }
    public class RecentFileViewModel
    {
        private readonly int _index;
        private string _fileName;

        /// <summary>
        /// Bestandsnaam.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
            }
        }
        /// <summary>
        /// Volledige bestandsnaam inclusief nummer.
        /// </summary>
        public string FullName
        {
            get
            {
                // Index 2 and "a.sldprt" give "_2. a.sldprt"; in WPF labels the underscore makes
                // the digit an access key.
                return string.Format("_{0}. {1}", _index, _fileName);
            }
        }

        /// <summary>
        /// Constructor van RecentFileViewModel.
        /// </summary>
        /// <param name="index">Het index nummer van het bestand in de lijst.</param>     
        /// <param name="fileName">Bestandsnaam inclusief extensie.</param>   
        public RecentFileViewModel(int index, string fileName)
        {
            _index = index;
            _fileName = fileName;
        }
    }
}
