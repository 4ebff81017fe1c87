/*
 * Runs CurrencyUpdaterService's private members through reflection against a real event log and a
 * local ODBC database. The constructor clears the NavCurrencySchedule log, so Messages sees only
 * entries written during the current test. The tick test seeds the rates source, a working and a
 * failing .cnn file, and an empty rate table. It then checks the inserted row and the logged
 * outcomes.
 */
using System;
using System.Configuration;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using Xunit;

namespace Currency_Updater_Service.Tests
{
    public class CurrencyUpdaterServiceTests
    {
        const string Cnn = "Driver={PostgreSQL Unicode};Server=localhost;Database=nav;Uid=nav;Pwd=nav;";
        readonly CurrencyUpdaterService service = new CurrencyUpdaterService();
        readonly EventLog log = new EventLog("NavCurrencySchedule");

        public CurrencyUpdaterServiceTests()
        {
            log.Clear();
        }

        /// <summary>
        /// Looks up a non-public instance method by name. Exceptions thrown inside it arrive
        /// wrapped in TargetInvocationException.
        /// </summary>
        void Call(string method, params object[] args)
        {
            typeof(CurrencyUpdaterService).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        string[] Messages()
        {
            return log.Entries.Cast<EventLogEntry>().Select(e => e.Message).ToArray();
        }

        [Fact]
        public void StartWithMinutesSetsTheTimer()
        {
            // The cast passes the string array as one argument instead of spreading it over
            // params.
            Call("OnStart", (object)new[] { "-t:5" });
            Timer timer = (Timer)typeof(CurrencyUpdaterService).GetField("CurrencyTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            // 5 × 60 × 1000 = 300000 ms.
            Assert.Equal(300000, timer.Interval);
            Assert.Equal(new[] { "Timer Set Value is 3600000 milisecond, 60 minute ", "Timer Set Value is 300000 milisecond, 5 minute " }, Messages());
        }

        [Fact]
        public void TickInsertsTheDaysRatesOnceAndLogsErrors()
        {
            // RatesUrl is formatted with today's date, so the configured value must resolve to a
            // writable file path here. The XDR entry's empty ForexBuying keeps it out of the
            // table.
            File.WriteAllText(String.Format(ConfigurationManager.AppSettings["RatesUrl"], DateTime.Now), "<Tarih_Date><Currency CurrencyCode=\"JPY\"><Unit>100</Unit><ForexBuying>27.35</ForexBuying></Currency><Currency CurrencyCode=\"XDR\"><Unit>1</Unit><ForexBuying /></Currency></Tarih_Date>");
            string dir = AppDomain.CurrentDomain.BaseDirectory, cnn = Path.Combine(dir, "nav.cnn");
            File.WriteAllText(cnn, Cnn + "\nCRONUS");
            // Port=1 points this connection at a port expected to refuse it. The test asserts two
            // such refusals across the two ticks.
            File.WriteAllText(Path.Combine(dir, "down.cnn"), Cnn + "Port=1;\nCRONUS");
            using (OdbcConnection db = new OdbcConnection(Cnn))
            {
                db.Open();
                OdbcCommand sql = new OdbcCommand("DELETE FROM \"CRONUS$Currency Exchange Rate\"", db);
                sql.ExecuteNonQuery();
                Call("CurrencyTimer_Elapsed", null, null);
                // The second tick finds the day's rows already present, so the table still holds a
                // single JPY row.
                Call("CurrencyTimer_Elapsed", null, null);
                sql.CommandText = "SELECT string_agg(concat_ws('|', \"Currency Code\", \"Starting Date\", \"Exchange Rate Amount\", \"Adjustment Exch_ Rate Amount\", \"Relational Currency Code\", \"Relational Exch_ Rate Amount\", \"Fix Exchange Rate Amount\", \"Relational Adjmt Exch_ Rate Amt\"), ';') FROM \"CRONUS$Currency Exchange Rate\"";
                Assert.Equal(String.Format("JPY|{0:yyyy-MM-dd}|100|100||27.35|0|27.35", DateTime.Now), sql.ExecuteScalar());
            }
            string[] messages = Messages();
            Assert.Equal(5, messages.Length);
            Assert.Single(messages, m => m.EndsWith("güncellendi.\n" + cnn));
            Assert.Equal(2, messages.Count(m => m.Contains("Connection refused")));
        }
    }
}
