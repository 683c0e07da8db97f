/*
 * Loads CSV files found under the program's folder into one table, shows it in a WPF grid and
 * filters it by a chosen column. A text index file in the working directory keeps the search
 * pattern on its first line and the found file paths on the lines below it. scanDirs finds the
 * files, saveFilePathsToIndexTxt writes the index and getPathsFromIndexTxt reads it back.
 * Grid_Loaded builds the table's columns from the first file's header, then appends each file's
 * data rows through generateRow into the shared field g_dt. The search dropdown lists g_dt's
 * columns, and each search puts a RowFilter over g_dt.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace WpfApp9
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared table behind the grid; Grid_Loaded replaces it on every load, and the dropdown
        /// and each search read its current columns and rows.
        /// </summary>
        DataTable g_dt = new DataTable();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts one fixed sample row under Artist and Song columns into the grid, replacing
        /// whatever the grid showed.
        /// </summary>
        private void populateTable()
        {
            DataTable sampleDt = new DataTable();
            sampleDt.Columns.Add("Artist");
            sampleDt.Columns.Add("Song");

            DataRow dr1 = sampleDt.NewRow();
            dr1["Artist"] = "twrp";
            dr1["Song"] = "lady world";

            sampleDt.Rows.Add(dr1);

            gabenGrid.ItemsSource = sampleDt.DefaultView;

        }

        /// <summary>
        /// Calls loadCSVToList first, so a missing dummy.csv throws before the grid changes; the
        /// table itself is the same fixed sample as populateTable.
        /// </summary>
        private void populateTableFromCSV()
        {
            loadCSVToList();
            DataTable sampleDt = new DataTable();
            
            
            
            
            sampleDt.Columns.Add("Artist");
            sampleDt.Columns.Add("Song");

            DataRow dr1 = sampleDt.NewRow();
            dr1["Artist"] = "twrp";
            dr1["Song"] = "lady world";

            sampleDt.Rows.Add(dr1);

            gabenGrid.ItemsSource = sampleDt.DefaultView;

        }

        /// <summary>
        /// Shows three fixed rows with an extra isNSFW column holding "0" or "1" as text, since the
        /// columns are added without a type and so hold strings.
        /// </summary>
        public void populateCSVTestingFunction()
        {
           


            DataTable sampleDt = new DataTable();




            sampleDt.Columns.Add("Artist");
            sampleDt.Columns.Add("Song");
            sampleDt.Columns.Add("isNSFW");

            DataRow dr1 = sampleDt.NewRow();
            dr1["Artist"] = "twrp";
            dr1["Song"] = "lady world";
            dr1["isNSFW"] = "0";
            sampleDt.Rows.Add(dr1);

            DataRow dr2 = sampleDt.NewRow();
            dr2["Artist"] = "pete seeger";
            dr2["Song"] = "english is crazy";
            dr2["isNSFW"] = "1";
            sampleDt.Rows.Add(dr2);

            DataRow dr3 = sampleDt.NewRow();
            dr3["Artist"] = "gaben seeger";
            dr3["Song"] = "english is fucked";
            dr3["isNSFW"] = "1";
            sampleDt.Rows.Add(dr3);



            gabenGrid.ItemsSource = sampleDt.DefaultView;

        }

        public void loadCSVToList()
        {
            // A relative path, so dummy.csv is looked up in the current working directory.
            string[] lines = System.IO.File.ReadAllLines("dummy.csv");

            





        }


        /// <summary>
        /// Trims spaces around commas and one space at each end of the line. Example: "Artist ,
        /// Song " becomes "Artist ,Song " after the first Replace, "Artist,Song " after the second,
        /// and "Artist,Song" once the trailing space is removed. Only a single leading or trailing
        /// space is removed.
        /// </summary>
        public void removeSpacePrefix(ref string sInput)
        {
            sInput = sInput.Replace(", ", ",");
            sInput = sInput.Replace(" ,", ",");
            sInput = sInput.Replace(" , ", ",");
            if (sInput.StartsWith(" "))
            {
                sInput=sInput.Remove(0,1);
            }
            if (sInput.EndsWith(" "))
            {
                sInput = sInput.Remove(sInput.Length-1);
            }
        }

        /// <summary>
        /// Builds an empty table whose columns come from the header line of the given CSV, plus a
        /// final column that generateRow fills with the file's path. The header is cleaned by
        /// removeSpacePrefix but the data rows are not, so a value keeps any spaces it had next to
        /// its commas.
        /// </summary>
        public DataTable generateDataTable(string sCSVPath)
        {
            string[] lines = System.IO.File.ReadAllLines(sCSVPath);

            // Works on the array element itself, so the cleaned header is what gets split below.
            removeSpacePrefix(ref lines[0]);

            string[] sFirstLineArray = lines[0].Split(',');

            DataTable tempDt = new DataTable();
            for (int i = 0; i != sFirstLineArray.Count(); i++)
            {
                tempDt.Columns.Add(sFirstLineArray[i]);
            }

            tempDt.Columns.Add("LOCAL PATH (Auto-Generated)");

            return tempDt;

        }

        /// <summary>
        /// Turns every line after the header into a row of dt, filling fields by position, so each
        /// file must list its columns in the same order as the first file's header. A line with
        /// more fields than the table has columns throws, and the catch shows a message box and
        /// rethrows to the caller.
        /// </summary>
        public List<DataRow> generateRow(ref DataTable dt, string sCSVPath)
        {
            try
            {
                string[] lines = System.IO.File.ReadAllLines(sCSVPath);

                List<string[]> lsCsvStrings = new List<string[]>();

                // Starts at 1 to skip this file's own header line.
                for (int i = 1; i < lines.Count(); i++)
                {
                    lsCsvStrings.Add(lines[i].Split(','));
                }

                List<DataRow> lstDataRow = new List<DataRow>();

                for (int j = 0; j != lsCsvStrings.Count(); j++)
                {

                     DataRow drTemp = dt.NewRow();
                    for (int i = 0; i != lsCsvStrings[j].Count(); i++)
                    {
                        drTemp[i] = lsCsvStrings[j][i];
                    }
                    // A short row, such as a blank line, still gets its path in the last column.
                    drTemp[Math.Max(lsCsvStrings[j].Count(), dt.Columns.Count - 1)] = sCSVPath;



                    lstDataRow.Add(drTemp);

                }



                return lstDataRow;
            }
            catch (Exception)
            {
                MessageBox.Show("Fatal error. you most likley have CSV files with different amounts of columns. \n \n To fix this you could try \n -Finding the culprit csv file \n -Delete the database txt file, limit the csv to look for a standardized name and rescan the database");
                throw;
            }

        }

        /// <summary>
        /// Rebuilds g_dt from every indexed path: the columns come from the first path only, then
        /// rows from all files, the first included, are appended. It returns early with a message
        /// when there is no index or no listed file still exists.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> lsPathsList = new List<string>();

            // With the default validation, only paths that still exist on disk are returned, and
            // the pattern line is left out.
            string[] paths = getPathsFromIndexTxt();


            if (paths == null || paths.Count() < 1)
            {
                MessageBox.Show("No CSV Files found. \n - make sure there are actual CSVs around \n - try a re-scan");

                return;
            }
            for (int i = 0; i != paths.Count(); i++)
            {
                lsPathsList.Add(paths[i]);

            }

            g_dt = generateDataTable(lsPathsList[0]);

            for (int i = 0; i != lsPathsList.Count(); i++)
            {
                List<DataRow> tmpDataRowList = generateRow(ref g_dt, lsPathsList[i]);

                for (int j = 0; j != tmpDataRowList.Count(); j++)
                {
                    g_dt.Rows.Add(tmpDataRowList[j]);
                }

            }

            // The grid shows the whole table; searches later show a filtered view of the same
            // table.
            gabenGrid.ItemsSource = g_dt.DefaultView;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

       

       

        /// <summary>
        /// Shows a new DataView over g_dt filtered on the selected column, so g_dt itself is left
        /// unchanged.
        /// </summary>
        private void Searchbtn_Click(object sender, RoutedEventArgs e)
        {
            // With no CSV loaded the dropdown is empty and there is no column to search.
            if (dropdownboxSearch.SelectedValue == null)
            {
                return;
            }

            DataView dv = new DataView(g_dt);
            dv.RowFilter = generateSearchString();


            gabenGrid.ItemsSource = dv;
        }

        public string generateSearchString()
        {
            
            // Builds a DataView filter expression: the column name in brackets and the escaped
            // text between % wildcards. Example: column Song and text 50% gives "[Song]  like
            // '%50[%]%'".
            string strFilter = "[" + escapeColumnName(dropdownboxSearch.SelectedValue.ToString()) + "]  like '%" + escapeLikeValue(txtboxSearch.Text) + "%'";

            // [{DiscriptionDropdownListStringHere}] like '{SearchBarStringHere}'
            return strFilter;
        }

        /// <summary>
        /// Inside a bracketed column name a backslash and a closing bracket need a backslash before
        /// them in a filter expression.
        /// </summary>
        private static string escapeColumnName(string sName)
        {
            return sName.Replace("\\", "\\\\").Replace("]", "\\]");
        }

        /// <summary>
        /// Wraps the LIKE wildcards and the bracket characters in brackets so they match literally,
        /// and doubles a single quote so it does not end the string. Example: "O'Neil*" becomes
        /// "O''Neil[*]".
        /// </summary>
        private static string escapeLikeValue(string sValue)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in sValue)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                {
                    sb.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public string[] getDataColumnsAsStringArray(ref DataTable dt)
        {

            // Returns the column names in table order, the final path column included.
            return dt.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();
        }

        /// <summary>
        /// Appends one item per g_dt column and selects the first; BtnDBRefresh clears the items
        /// before calling this again so that names are not listed twice.
        /// </summary>
        private void DropdownboxSearch_Loaded(object sender, RoutedEventArgs e)
        {
            string[] sDataColumns=  getDataColumnsAsStringArray(ref g_dt);

            for (int i = 0; i != sDataColumns.Count(); i++)
            {
                dropdownboxSearch.Items.Add(sDataColumns[i]);

            }

            dropdownboxSearch.SelectedIndex = 0;

        }
        /// <summary>
        /// Pressing Enter in the search box runs the same search as the button.
        /// </summary>
        private void TxtboxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Searchbtn_Click(sender, e);

            }
        }

        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {



        }

        /// <summary>
        /// While the auto-search box is checked, each text change runs a new search.
        /// </summary>
        private void Changed_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (checkboxAutoSearch.IsChecked.Value)
            {
                Searchbtn_Click(sender, e);
            }
                
        }

        //--------------------------------------------------------User Backend Code Section--------------------------------------------
        //--------------------------------------------------------User Backend Code Section--------------------------------------------
        //--------------------------------------------------------User Backend Code Section--------------------------------------------

        //----------File Mangment Funcs----------------

        /// <summary>
        /// Test-main for Debugging purposes
        /// </summary>
        static void testMain(string[] args)
        {
           


            // Scans with the default *.csv pattern but records "SpecialPublishedInfo.csv" as the
            // pattern line of the index.
            string[] sPaths = scanDirs();
            saveFilePathsToIndexTxt(ref sPaths, "SpecialPublishedInfo.csv");

            string[] sLoadedPaths =getPathsFromIndexTxt();

        }

        /// <summary>
        /// Searches the program's folder and every subfolder; an empty pattern falls back to *.csv.
        /// </summary>
        public static string[] scanDirs(string sSearchFor = "*.csv")
        {
            if (sSearchFor.Length < 1)
            {
                sSearchFor = "*.csv";
            }

            return Directory.GetFiles(getAppPath() + "\\", sSearchFor, SearchOption.AllDirectories);
        }

        /// <summary>
        /// Returns the Directory of the exe
        /// </summary>
        public static string getAppPath()
        {
            // Scans back from the end of the assembly path to the last backslash and keeps the
            // text before it. If no backslash is found the loop stops at 0 and the result is an
            // empty string.
            string str = Assembly.GetExecutingAssembly().Location;

            int i = str.Length - 1;
            for (; i != 0 ; i--)
            {
                if (str[i] == '\\')
                {
                    break;
                }

            }
            str = str.Substring(0, i);

            return str;
        }

        /// <summary>
        /// Get paths of file list into a string array.
        /// 
        /// "Validate" checks if that drive is connected + any other folder location edits and return a shortend lsit of the main one.
        /// 
        /// </summary>
        public static string[] getPathsFromIndexTxt(bool bValidate = true)
        {
            // The index file is looked up in the current working directory, which can differ from
            // the program's folder that scanDirs searches.
            if (File.Exists("LocalCsvDataBase.txt"))
            {

                string[] sFullTxtFile = File.ReadAllLines("LocalCsvDataBase.txt");
       

                //This foor loop verifyes if the paths from the txt still exists.
                if (bValidate)
                {



                    List<string> verifiedPaths = new List<string>();

                    // Starts at 1 because the first line holds the search pattern, not a path.
                    for (int i = 1; i < sFullTxtFile.Count(); i++)
                    {
                        if (File.Exists(sFullTxtFile[i]))
                            verifiedPaths.Add(sFullTxtFile[i]);
                    }
                    return verifiedPaths.ToArray();
                }


            

                // Without validation the whole file is returned, the pattern line included.
                return sFullTxtFile;
            }
            else
            {
                Console.WriteLine("File dose not exists. Please perform a scan");
                return null;
            }
        }

        /// <summary>
        /// Deletes all old files
        /// </summary>
        public static void cleanUpOldFiles()
        {
            // Keeps one previous index: the older copy is deleted first so that the current index
            // can be renamed to that name.
            if (File.Exists("LocalCsvDataBase_Obsolite.txt"))
            {
                File.Delete("LocalCsvDataBase_Obsolite.txt");
            }

            if (File.Exists("LocalCsvDataBase.txt"))
            {
                File.Move("LocalCsvDataBase.txt", "LocalCsvDataBase_Obsolite.txt");
            }

        }

        /// <summary>
        /// Saves the file path to file - so we don't have to search the whole dir every time we open it
        /// </summary>
        /// <param name="sPaths"></param>
        public static void saveFilePathsToIndexTxt(ref string[] sPaths, string sSearchFor = "*.csv")
        {
            // Moving the old index aside first means the appends below start a new file instead of
            // adding to the old list.
            cleanUpOldFiles();

            File.AppendAllText("LocalCsvDataBase.txt", sSearchFor+"\n");
            File.AppendAllLines("LocalCsvDataBase.txt", sPaths);
           
        }



        private void BtnDBRefresh_Click(object sender, RoutedEventArgs e)
        {


            // Uses the pattern typed in the box; when nothing matches, the index and grid stay as
            // they were.
            string[] sPaths = scanDirs(txtboxSyntax.Text);

            if (sPaths.Length>0)
            {
                saveFilePathsToIndexTxt(ref sPaths, txtboxSyntax.Text);
                Grid_Loaded(null, null);
                // Hands the new columns on to the search dropdown.
                dropdownboxSearch.Items.Clear();
                DropdownboxSearch_Loaded(null, null);
                MessageBox.Show("Scan Complete. Found " + sPaths.Length + " csv files");
            }
            else
            {
                MessageBox.Show("No Ressults");
            }

          
        }

        private void TxtboxSyntax_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
         
        }

        private void TxtboxSyntax_Initialized(object sender, EventArgs e)
        {
            string strLocalDBtxt = "LocalCsvDataBase.txt";
            
            // Sets and if db file  isnt there at all:
            // - create a empty file
            // - write "*.csv" as the default search command

            if (!File.Exists(strLocalDBtxt))
            {
                // With no index, a file holding just "*.csv" and no newline is written, so the
                // one-line check below triggers a first scan.
                File.Create(                                strLocalDBtxt).Dispose();
                File.WriteAllText(                          strLocalDBtxt,          "*.csv");
            }

            // If there is only one line in the db file, we should perform a scan. But here we also expect the textbox to hold that search string. 
            //So in case it holds the default "*.csv" string it doesnt really matter, but otherwise it does!.
            if (File.ReadLines(strLocalDBtxt).Count()==1)
            {
                MessageBox.Show("No Database file found. Press OK to scan.");

                string[] sPaths = scanDirs(File.ReadLines(strLocalDBtxt).First()); 
                // note that we expect only one line to be here, which is the string we write in LocalCsvDataBase.txt
                // in the previous if statement.


                if (sPaths.Length > 0)
                {
                    saveFilePathsToIndexTxt(ref sPaths, File.ReadLines(strLocalDBtxt).First());
                    Grid_Loaded(null, null);
                    MessageBox.Show("Scan Complete. Found " + sPaths.Length + " csv files");
                }
            }

            // Shows the stored pattern in the box, whether it was just written or came from an
            // earlier scan.
            txtboxSyntax.Text = File.ReadLines(strLocalDBtxt).First();
        }
    }




}
