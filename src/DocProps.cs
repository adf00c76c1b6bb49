using GalaSoft.MvvmLight;

namespace edLib
{
    /// <summary>
    /// What the main window knows of its active document; the toolbar's toggles follow it.
    /// </summary>
    public class DocProps : ObservableObject
    {
        private bool m_is_rendersystem;
        private bool m_is_drawing;
        private string m_filename = "";
        private string m_fileext = "";
        private bool m_Has3DViews;
        private bool m_HasAnnotations;
        private bool m_HasMBVs;
        private bool m_HasExplodes;
        private bool m_HasShowAll3dViews;
        private bool m_HasNoSection;
        private bool m_IsMBVSelected;
        private bool m_measure_enabled;

        public bool is_rendersystem { get => m_is_rendersystem; set => Set(ref m_is_rendersystem, value); }
        public bool is_drawing { get => m_is_drawing; set => Set(ref m_is_drawing, value); }
        public string filename { get => m_filename; set => Set(ref m_filename, value); }
        public string fileext { get => m_fileext; set => Set(ref m_fileext, value); }
        public bool Has3DViews { get => m_Has3DViews; set => Set(ref m_Has3DViews, value); }
        public bool HasAnnotations { get => m_HasAnnotations; set => Set(ref m_HasAnnotations, value); }
        public bool HasMBVs { get => m_HasMBVs; set => Set(ref m_HasMBVs, value); }
        public bool HasExplodes { get => m_HasExplodes; set => Set(ref m_HasExplodes, value); }
        public bool HasShowAll3dViews { get => m_HasShowAll3dViews; set => Set(ref m_HasShowAll3dViews, value); }
        public bool HasNoSection { get => m_HasNoSection; set => Set(ref m_HasNoSection, value); }
        public bool IsMBVSelected { get => m_IsMBVSelected; set => Set(ref m_IsMBVSelected, value); }
        public bool measure_enabled { get => m_measure_enabled; set => Set(ref m_measure_enabled, value); }
    }
}
