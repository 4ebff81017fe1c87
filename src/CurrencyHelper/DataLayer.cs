/*
 * Loads one day's exchange rates from an XML source and writes them over ODBC into a
 * company-specific rate table, inside one transaction. It first counts the rows already stored for
 * that date and stops if there are any, so repeated calls for one day insert only once. Failures
 * come back as the returned message instead of being thrown.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace CurrencyHelper
{
    public static class DataLayer
    {
        public static void AddCurrencyLog(string message)
        {
            EventLog.WriteEntry("NavCurrencyService", message);
        }

        /// <summary>
        /// Line 1 of the .cnn file is the ODBC connection string, line 2 the company. Returns
        /// "inserted", "icibey" when the day's rates are already there, or the error's message.
        /// </summary>
        public static string BatchInsertRecord(DateTime date, string cnnFile)
        {
            try
            {
                string[] lines = File.ReadAllLines(cnnFile);
                // For company CRONUS this gives "CRONUS$Currency Exchange Rate". A file with fewer
                // than two lines throws here, and that exception's message is returned.
                string table = String.Format("\"{0}$Currency Exchange Rate\"", lines[1].Trim());
                using (OdbcConnection connection = new OdbcConnection(lines[0].Trim()))
                {
                    connection.Open();
                    OdbcCommand command = new OdbcCommand(String.Format("SELECT COUNT(*) FROM {0} WHERE \"Starting Date\" = ?", table), connection);
                    // ODBC binds ? placeholders by position. Date drops the time part, so a call
                    // at any time of day matches the stored day.
                    command.Parameters.AddWithValue("date", date.Date);
                    if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                        return "icibey";

                    // RatesUrl is a format string whose {0} receives the date. XDocument.Load
                    // accepts a file path as well as a URL.
                    XDocument rates = XDocument.Load(String.Format(ConfigurationManager.AppSettings["RatesUrl"], date));
                    // Eight columns take six parameters. Relational Currency Code is an empty
                    // literal and Fix Exchange Rate Amount is 0. JPY with Unit 100 and ForexBuying
                    // 27.35 becomes JPY|date|100|100||27.35|0|27.35.
                    command.CommandText = String.Format("INSERT INTO {0} (\"Currency Code\", \"Starting Date\", \"Exchange Rate Amount\", \"Adjustment Exch_ Rate Amount\", \"Relational Currency Code\", \"Relational Exch_ Rate Amount\", \"Fix Exchange Rate Amount\", \"Relational Adjmt Exch_ Rate Amt\") VALUES (?, ?, ?, ?, '', ?, 0, ?)", table);
                    command.Transaction = connection.BeginTransaction();
                    foreach (XElement currency in rates.Root.Elements("Currency"))
                    {
                        // Some currencies, such as XDR, have no buying rate.
                        if ((string)currency.Element("ForexBuying") == "")
                            continue;
                        // A missing Unit or ForexBuying element makes the decimal cast throw,
                        // which leaves the loop before Commit.
                        decimal unit = (decimal)currency.Element("Unit");
                        decimal buying = (decimal)currency.Element("ForexBuying");
                        command.Parameters.Clear();
                        foreach (object value in new object[] { (string)currency.Attribute("CurrencyCode"), date.Date, unit, unit, buying, buying })
                            command.Parameters.AddWithValue("value", value);
                        command.ExecuteNonQuery();
                    }
                    command.Transaction.Commit();
                }
                return "inserted";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
