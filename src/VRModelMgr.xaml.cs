/*
 * A user control that, whenever it becomes visible inside a BaseWindow, has the window fill a
 * type-5 node and binds that node's Children to the tree. Tree selections and the Unselect button
 * both report a node ID and type through the window's SelectNSnode.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace edLib
{
	/// <summary>
	/// Interaction logic for VRModelMgr.xaml
	/// </summary>
	public partial class VRModelMgr : UserControl
	{
		public VRModelMgr()
		{
			this.InitializeComponent();
		}

		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only becoming visible reloads the tree; hiding leaves its current items bound.
			if (Convert.ToBoolean(e.NewValue))
			{
				Window win = Window.GetWindow(this);

				if (win is BaseWindow)
				{
                    BaseWindow			bwin = win as BaseWindow;
                    IEdw.IEdw_NSnode ns = new IEdw.IEdw_NSnode();

                    ns.Type = 5; // VR model type
                    bwin.GetNSnode(ns);

                    TreeView.ItemsSource = ns.Children;
                }
			}
		}

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// A null NewValue is skipped so the cast below never runs on it.
			if (null != e.NewValue)
			{
				Window win = Window.GetWindow(this);

				if (win is BaseWindow)
				{
                    BaseWindow			bwin = win as BaseWindow;
                    IEdw.IEdw_NSnode node = (IEdw.IEdw_NSnode)e.NewValue;

                    bwin.SelectNSnode(node.NodeID, node.Type);
                }
            }
		}

		private void Unselect_Click(object sender, RoutedEventArgs e)
		{
			Window win = Window.GetWindow(this);

			if (win is BaseWindow)
			{
                BaseWindow			bwin = win as BaseWindow;
                IEdw.IEdw_NSnode node = new IEdw.IEdw_NSnode();

                // The pair -1 and 0 is sent in place of any tree node's values.
                node.Type = -1;
                node.NodeID = 0;

                bwin.SelectNSnode(node.NodeID, node.Type);
            }
		}
	}
}
