/*
 * Builds a list of named explode nodes from a document's explode manager and raises
 * property-change notifications, so a bound view can follow the list size, the selected node and
 * each node's active state. The ExplodeData constructor gets the manager from the document, sets
 * the starting slider value from the manager's ratio, and adds one ExplodeNode per explode name,
 * passing the manager to each. All nodes share one static flag that holds the Active value most
 * recently set on any node.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using IEdw;

namespace edLib
{
    public class ExplodeData : INotifyPropertyChanged
    {
        private IEdw_Doc theDoc;
        IEdw_ExplodeMgr edwExplode;
        ObservableCollection<ExplodeNode> rootNodes;
        private int dataItemsCount;
        private ExplodeNode curNode;
        private static MultipleInstanceSDIApplication App
        {
            get { return System.Windows.Application.Current as MultipleInstanceSDIApplication; }
        }
        public int CurrentSelectedIndex { get; set; }
        public double CurrentSliderValue { get; set; }

        public ObservableCollection<ExplodeNode> RootNodes { get => rootNodes; }

        public ExplodeNode SelectedNode
        {
            get { return curNode; }
            set { curNode = value; OnPropertyChanged("SelectedNode"); }
        }
    

        public int DataItemsCount
        {
            get 
            {
                // The count comes from the collection, not from the dataItemsCount field; the
                // private setter only stores the value and raises the notification.
                return this.rootNodes.Count; 
            
            }
            private set 
            { 
                this.dataItemsCount = value; 
                this.OnPropertyChanged("DataItemsCount"); 
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ExplodeData(IEdw_Doc doc, Explodes explodes, double SliderMaximumValue)
        {
            rootNodes = new ObservableCollection<ExplodeNode>();
            this.theDoc = doc;
            edwExplode = this.theDoc.GetExplodeMgr();
            // -1 marks that no item is selected yet.
            CurrentSelectedIndex = -1;

            // Scales the manager's ratio to the slider range, e.g. ratio 0.25 with maximum 100
            // gives 25; with no explodes the slider starts at 0.
            this.CurrentSliderValue = edwExplode.HasExplodes ? edwExplode.GetHoopsSliderRatio() * SliderMaximumValue : 0;

            if (edwExplode.HasExplodes)
            {
                foreach (string explode in edwExplode.Explodes)
                {
                    rootNodes.Add(new ExplodeNode(explode,edwExplode));
                    // The increment reads rootNodes.Count after the Add, so the stored value
                    // matches the list size (1 after the first add), and a DataItemsCount
                    // notification fires for each explode.
                    DataItemsCount++;
                }
            }

        }

    }

    public class ExplodeNode : INotifyPropertyChanged
    {
        string explodename;
        bool active;
        IEdw_ExplodeMgr mExplodemmgr;
        private static bool SomeNodeActive;
        public string ExplodeName
        {
            get
            {
                return explodename;
            }
            set
            {
                explodename = value;
            }
        }
        public static bool IsAnyNodeActive
        {
            get { return SomeNodeActive; }
        }
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
                
                // The flag is static, so it records whichever node's Active was set last; setting
                // one node to false makes IsAnyNodeActive false even if other nodes are still
                // true.
                SomeNodeActive = value;
                
                this.OnPropertyChanged("Active");
            }
        }

        public ExplodeNode explodenode
        {
            get 
            { 
                // Returns the node itself, so a property path ending in explodenode reaches the
                // node object.
                return this;
              
            }
            
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Leaves the name and manager null; only the three-argument constructor stores a manager.
        /// </summary>
        public ExplodeNode()
        {
            active = false;
        }
        public ExplodeNode(string explodeName)
        {
            explodename = explodeName;
            active = false;
        }
        public ExplodeNode(string explodeName,IEdw_ExplodeMgr eExplodemmgr)
        {
            explodename = explodeName;
            active = false;
            mExplodemmgr = eExplodemmgr;
        }

    }
}
