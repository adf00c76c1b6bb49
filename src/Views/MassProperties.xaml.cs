using System.ComponentModel;
using System.Windows.Controls;
using edLib.ViewModels;

namespace edLib.Views;

public partial class MassProperties : UserControl
{
    private readonly MassPropertiesVM mMassPropertiesVM;

    public MassProperties()
    {
        InitializeComponent();
        mMassPropertiesVM = new MassPropertiesVM(this);
        mMassPropertiesVM.PropertyChanged += MassPropertiesVM_PropertyChanged;
        this.DataContext = mMassPropertiesVM;
    }

    /// <summary>
    /// A table belongs to one document at a time, so the previous report is taken out before the
    /// new one goes in.
    /// </summary>
    private void MassPropertiesVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(MassPropertiesVM.RTB_MassProperties))
            return;

        RTB_MassProperties.Document.Blocks.Clear();
        if (mMassPropertiesVM.RTB_MassProperties?.PropertyTable != null)
            RTB_MassProperties.Document.Blocks.Add(mMassPropertiesVM.RTB_MassProperties.PropertyTable);
    }
}
