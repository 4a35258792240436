/*
 * Holds one spreadsheet row of exported element data, plus the fixed header texts used both as
 * cell headers and as keys of the export's column map. Every row property starts as an empty
 * string, so a field never set during the scan writes an empty cell. GetColumnNameByIndex turns a
 * 1-based column number into Excel column letters.
 */
using System;

namespace ReviLink2k25n
{
  public class XlsxRowData
  {
    public string IfcGUID { get; set; } = String.Empty;
    public string CategoryName { get; set; } = String.Empty;
    public string FamilyName { get; set; } = String.Empty;
    public string TypeName { get; set; } = String.Empty;
    public string Name { get; set; } = String.Empty;
    public string Id { get; set; } = String.Empty;
    public string Commento { get; set; } = String.Empty;
    public string EPCod { get; set; } = String.Empty;
    public string Prezzari { get; set; } = String.Empty;
    public string CapCodDesc { get; set; } = String.Empty;
    public string CapCodStampaDesc { get; set; } = String.Empty;
    public string EPCodDesc { get; set; } = String.Empty;
    public string CapCod { get; set; } = String.Empty;
    public string CapCodStampa { get; set; } = String.Empty;
    public string PrezzariRif { get; set; } = String.Empty;
  }

  public class XlsxColumnsName
  {
    public static string IfcGUID { get { return "IfcGUID"; } }
    public static string IfcGUIDTipo { get { return "Tipo IfcGUID"; } }
    public static string CategoryName { get { return "Categoria"; } }
    public static string FamilyName { get { return "Famiglia"; } }
    public static string TypeName { get { return "Tipo"; } }
    public static string Name { get { return "Nome"; } }

    public static string Id { get { return "ID"; } }


    public static string GetColumnNameByIndex(int columnNumber)
        {
            string columnName = "";

            while (columnNumber > 0)
            {
                // This is bijective base 26: subtracting 1 maps A to 0 and Z to 25. For 28, mod 1
                // gives B and (28-1)/26 = 1; then mod 0 gives A and the number reaches 0, giving
                // AB. 26 gives Z alone, and 0 or less returns an empty string.
                int mod = (columnNumber - 1) % 26;
                char columnLetter = Convert.ToChar(65 + mod);
                columnName = columnLetter + columnName;
                columnNumber = (columnNumber - mod) / 26;
            }

            return columnName;
        }
    }
  }
