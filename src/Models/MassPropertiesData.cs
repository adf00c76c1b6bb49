/*
 * Reads the document's mass-property report as one text block, splits it into lines and exposes it
 * three ways for display. These are the raw line array, the lines joined into one string, and a
 * flow-document Table with one row per non-blank line. The constructor does all the work once. The
 * unit and decimal-place indices it receives are passed to the report call and then replaced by
 * the values the mass-properties object reports.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows.Documents;
using System.Windows;
using IEdw;

namespace edLib.Models
{
    public class MassPropertiesData : ObservableObject
    {
        private IEdw_Doc mTheDoc;
        private IEdw_MassProperties edwMassProps;
        private Table mPropertyTable;
        private string mListPropertiesString;
        private string[] mListProperties;
        public string ListPropertiesString
        {
            get { return mListPropertiesString; }
            set { Set(() => ListPropertiesString, ref mListPropertiesString, value); }
        }
        public string[] ListProperties
        {
            get { return mListProperties; }
            set { Set(() => ListProperties, ref mListProperties, value); }
        }
        public Table PropertyTable
        {
            get { return mPropertyTable; }
            set { Set(() => PropertyTable, ref mPropertyTable, value); }
        }

        /// <summary>
        /// Starts at -1 and stays there when the document has no mass properties; in that case
        /// ListProperties and PropertyTable also stay null.
        /// </summary>
        private int mLinearunits_SelectedIndex = -1;
        public int Linearunits_SelectedIndex
        {
            get { return mLinearunits_SelectedIndex; }
            set { Set(() => Linearunits_SelectedIndex, ref mLinearunits_SelectedIndex, value); }
        }

        private int mDecimalPlaces_SelectedIndex = -1;
        public int DecimalPlaces_SelectedIndex
        {
            get { return mDecimalPlaces_SelectedIndex; }
            set { Set(() => DecimalPlaces_SelectedIndex, ref mDecimalPlaces_SelectedIndex, value); }
        }

        public MassPropertiesData(IEdw_Doc doc, int decimalPlaces_SelectedIndex, int linearunits_SelectedIndex)
        {
            mTheDoc = doc;
            edwMassProps = mTheDoc.GetMassProperties();
            if (edwMassProps.HasMassProperties)
            {
                // Splitting on '\n' drops the line feeds. For example, "Mass = 2\r\nVolume =
                // 1\r\n" becomes "Mass = 2\r", "Volume = 1\r" and a final empty entry.
                string[] listProperties = edwMassProps.GetMassProperties(decimalPlaces_SelectedIndex, linearunits_SelectedIndex).Split('\n');


                // These are written to the backing fields directly, so the two values raise no
                // change notification.
                mLinearunits_SelectedIndex = edwMassProps.GetLengthUnit;
                mDecimalPlaces_SelectedIndex = edwMassProps.GetDecimalPlaces;

                ListProperties = listProperties;
                // ListPropertiesString starts null, and null plus a string gives that string. The
                // joined text therefore has no separators other than any '\r' left at the end of
                // each line.
                listProperties.ToList().ForEach(item => { ListPropertiesString += item; });

                PropertyTable = BuildTable(listProperties);
            }
        }

        public static Table BuildTable(string[] listproperties)
        {
            Table tbl = new Table();

            TableRowGroup trg = new TableRowGroup();
            tbl.RowGroups.Add(trg);

            // Entries that are null, empty or a lone line break are skipped. The example above
            // therefore gives two rows, each holding a single cell with 4 units of padding.
            for (int i = 0; i < listproperties.Count(); i++)
            {
                // Create a row and add it to the row group.
                if (!string.IsNullOrEmpty(listproperties[i]) && listproperties[i] != "\r" && listproperties[i] != "\n")
                {
                    TableRow tr = new TableRow();

                    trg.Rows.Add(tr);

                    TableCell firstCell = new TableCell(new Paragraph
                    {
                        Inlines =
                    {
                        new Run(listproperties[i])
                    }
                    });
                    firstCell.Padding = new Thickness(4);
                    tr.Cells.Add(firstCell);
                }

            }



            return tbl;
        }
    }
}
