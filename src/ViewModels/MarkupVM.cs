/*
 * Wraps the markup service built for the given view and exposes it to bindings.
 */
using GalaSoft.MvvmLight;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    public class MarkupVM : ObservableObject
    {
        public MarkupVM(Markup view)
        {
            MarkupSVC = new MarkupSVC(view);
        }

        public MarkupSVC MarkupSVC { get; }
    }
}
