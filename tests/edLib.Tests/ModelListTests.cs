/*
 * Checks that the named-view and model-break-view lists built from a document's view managers hold
 * one node per matching entry, and none when the document has no such entries.
 */
using System.Linq;
using edLib.Models;
using IEdw;
using Xunit;

namespace edLib.Tests
{
    public class ModelListTests
    {
        [Fact]
        public void NamedViewsListOnlyPrefixedEntriesAtTheirPositionInTheWholeList()
        {
            var doc = new IEdw_Doc("part.sldprt");
            doc.Get3DViewsMgr().Views.AddRange(new[] { "3dvw_Front_Default", "nmvw_Top view", "nmvw_Side" });

            var data = new NamedViewData(doc);

            Assert.Equal(2, data.DataItemsCount);
            Assert.Equal(new[] { "Top view", "Side" }, data.RootNodes.Select(n => n.NamedViewName));
            // Views begins with the seven standard orientations at 0 to 6, so the added entries
            // sit at 7, 8 and 9; the 3D view at 7 is left out.
            Assert.Equal(new[] { 8, 9 }, data.RootNodes.Select(n => n.Index));
        }

        [Fact]
        public void NamedViewsListIsEmptyWithoutPrefixedEntries()
        {
            // A new document's Views holds only the seven standard orientations, none with the
            // named-view prefix.
            var data = new NamedViewData(new IEdw_Doc("part.sldprt"));

            Assert.Empty(data.RootNodes);
            Assert.Equal(0, data.DataItemsCount);
        }

        [Fact]
        public void ModelBreakViewsListOneInactiveNodePerName()
        {
            var doc = new IEdw_Doc("part.sldprt");
            doc.GetMBVMgr().MBVs.AddRange(new[] { "Break1", "Break2" });

            var data = new MBVData(doc);

            Assert.Equal(new[] { "Break1", "Break2" }, data.RootNodes.Select(n => n.MBVName));
            // Nothing has been broken through the manager, and each node is expected to start
            // inactive.
            Assert.All(data.RootNodes, n => Assert.False(n.Active));
            Assert.Equal(2, data.DataItemsCount);
        }

        [Fact]
        public void ModelBreakViewsListIsEmptyWithoutBreakViews()
        {
            var data = new MBVData(new IEdw_Doc("part.sldprt"));

            Assert.Empty(data.RootNodes);
            Assert.Equal(0, data.DataItemsCount);
        }
    }
}
