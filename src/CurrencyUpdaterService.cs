/*
 * A Windows service that, on a repeating timer, hands every *.cnn file in its own folder to
 * CurrencyHelper.DataLayer.BatchInsertRecord and logs each result through AddCurrencyLog. The
 * constructor builds the timer and registers the event-log source. OnStart sets the period to 60
 * minutes, or to the -t argument. Each Elapsed tick scans the folder again, so a file added
 * between ticks is picked up on the next one.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Reflection;

namespace Currency_Updater_Service
{
    public class CurrencyUpdaterService : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Creates the event source and its log when they do not yet exist, then points MyEventLog
        /// at them.
        /// </summary>
        public CurrencyUpdaterService()
        {
            InitializeComponent();
            if (!System.Diagnostics.EventLog.SourceExists("NavCurrencyService"))
                System.Diagnostics.EventLog.CreateEventSource("NavCurrencyService", "NavCurrencySchedule");

            MyEventLog.Source = "NavCurrencyService";
            MyEventLog.Log = "NavCurrencySchedule";
        }

        protected override void OnStart(string[] args)
        {
            // 60 minutes becomes 60 × 1000 × 60 = 3,600,000 ms, and the logged minute figure
            // divides this by 60,000 to give 60 again.
            double minutes = 60.0;
            minutes = minutes * 1000;
            minutes = minutes * 60;
            CurrencyTimer.Interval = minutes;
            CurrencyTimer.Enabled = true;

            CurrencyHelper.DataLayer.AddCurrencyLog(String.Format("Timer Set Value is {0} milisecond, {1} minute ", minutes, (minutes / 60000)));
            foreach (string s in args)
            {
                // An argument such as "-t:30" splits on ':' into "-t" and "30", which gives 30 ×
                // 60,000 = 1,800,000 ms; a later -t argument overrides an earlier one.
                string[] parameter = s.Split(Convert.ToChar(":"));

                switch (parameter[0])
                {
                    case "-t":
                        minutes = Convert.ToDouble(parameter[1]);
                        minutes = minutes * 1000;
                        minutes = minutes * 60;
                        CurrencyTimer.Interval = minutes;
                        CurrencyTimer.Enabled = true;
                        CurrencyHelper.DataLayer.AddCurrencyLog(String.Format("Timer Set Value is {0} milisecond, {1} minute ", minutes, (minutes / 60000)));
                        break;
                }
            }
        }

        protected override void OnStop()
        {
        }

        private void CurrencyTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CurrencyHelper.DataLayer.AddCurrencyLog("Elapsed");

            // CodeBase is a URI; GetDirectoryName leaves "file:\C:\..." on Windows and "file:/..." under
            // Mono, so stripping "file:" and a leading "\" gives the plain local folder of the *.cnn files.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace("file:", "").TrimStart('\\');
            string[] files = Directory.GetFiles(path, "*.cnn");
            for (int i = 0; i < files.Count(); i++)
            {

                string result = CurrencyHelper.DataLayer.BatchInsertRecord(DateTime.Now,files[i]);
                // A result of "icibey" is not logged. A result of "inserted" logs a message with
                // today's date and the file path, and any other result is logged as returned.
                if (result != "icibey")
                {
                    if (result == "inserted")
                    {
                        CurrencyHelper.DataLayer.AddCurrencyLog(string.Format("{0} tarihli kurlar sistemde güncellendi.\n{1}", DateTime.Now.ToShortDateString(),files[i].ToString())); 
                    }
                    else
                    {
                        CurrencyHelper.DataLayer.AddCurrencyLog(result);
                    }
                } 
            }
        }

        /// <summary>
        /// Disposes the designer container only when called through Dispose() rather than a
        /// finalizer, then lets ServiceBase release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Before OnStart runs, the timer is already enabled with a 20-second interval and its
        /// Elapsed handler attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.CurrencyTimer = new System.Timers.Timer();
            this.MyEventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.CurrencyTimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MyEventLog)).BeginInit();
            // 
            // CurrencyTimer
            // 
            this.CurrencyTimer.Enabled = true;
            this.CurrencyTimer.Interval = 20000D;
            this.CurrencyTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.CurrencyTimer_Elapsed);
            // 
            // CurrencyUpdaterService
            // 
            this.ServiceName = "CurrencyUpdaterService";
            ((System.ComponentModel.ISupportInitialize)(this.CurrencyTimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MyEventLog)).EndInit();

        }

        private System.Timers.Timer CurrencyTimer;
        private System.Diagnostics.EventLog MyEventLog;
    }

}
