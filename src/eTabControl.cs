using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace edLib
{
    /// <summary>
    /// The tabs of a main window, one per open document.
    /// </summary>
    public class eTabControl : TabControl
    {
        public IEnumerable<eTabItem> GetItems()
        {
            return Items.OfType<eTabItem>().ToList();
        }

        /// <summary>
        /// The tab at that position, or null when there is none.
        /// </summary>
        public eTabItem GetTabItem(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index] as eTabItem : null;
        }

        /// <summary>
        /// Closes the tab and its document in whichever window holds it; with closeEmptyWindow the
        /// window closes too when that was its last tab.
        /// </summary>
        public void RemoveTabItem(eTabItem item, bool closeEmptyWindow)
        {
            if (item?.mSceneWindow == null)
                return;

            BaseWindow window = item.mSceneWindow.GetMainWindow;
            window.CloseScene(item.mSceneWindow);
            if (closeEmptyWindow && window.ScenesPerMainWindow.Count == 0)
                window.Close();
        }
    }

    /// <summary>
    /// A tab of the main window; mSceneWindow is the document's scene it shows.
    /// </summary>
    public class eTabItem : TabItem
    {
        public SceneMain mSceneWindow;

        public void SetTitle(string title)
        {
            Header = title;
            ToolTip = title;
        }
    }
}
