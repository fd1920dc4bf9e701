/*
 * Shared static helpers for profiling, debug logging and locating data folders. The profiler keeps
 * one accumulating timer per name in dcProfiler, which startProfiler and stopProfiler update only
 * while isProfilingOn is set, and displayProfilerDurations renders as text. logMsg writes only
 * while bDebug is set, and opens its log file lazily in the folder that getFolderForFile gives for
 * "Log". Paths are built by plain concatenation onto sRootFolder, so sRootFolder is expected to
 * end with a backslash.
 */
namespace Crawler {
	using System;
	using System.IO;
	using System.Data.SqlClient;
    using System.Collections.Generic;
	using System.Text;
    using System.Threading;
	/// <summary>
	/// Summary description for Utils.
	/// </summary>
	public class Utils
	{
        public static string sRootFolder = "";
        public static bool isProfilingOn = false;
        public static bool bDebug = false;
        public static StreamWriter swLog;
        public static string sLogSinchro = "YES";
        public static Mutex _mSincron;

		/// <summary>
		/// Accumulates elapsed milliseconds over repeated start/stop pairs. A pair of 150 ms
		/// followed by one of 40 ms leaves dTotalTime at 190, shown as "190.00".
		/// </summary>
		public class dtProfiler{
			public DateTime tStart;
			public DateTime tStop;
			public TimeSpan tsDeltaTime;
			public double dTotalTime;


			/// <summary>
			/// tStart is set here, so a timer created by startProfiler is already running from the
			/// moment it is created.
			/// </summary>
			public dtProfiler(){
				dTotalTime = 0;
				tStart = DateTime.Now;
				tStop = DateTime.Now;
			}

            public void startClock(){
                tStart = DateTime.Now;
            }

            public void stopClock(){
                tStop = DateTime.Now;
                tsDeltaTime = tStop- tStart;
                dTotalTime += tsDeltaTime.TotalMilliseconds;
            }

            public string getTotalDuration(){
                return dTotalTime.ToString("0.00");
            }
		}

        public static Dictionary<string, dtProfiler> dcProfiler = new Dictionary<string, dtProfiler>();


		public Utils()
		{ }
        //********** PROFILING UTILITIES************ 
        public static void startProfiler(string sMethodName) {
            if (!isProfilingOn) return;
            // The first call for a name creates its timer instead of calling startClock, because
            // the constructor has already started the clock.
            lock (dcProfiler) {
                if (!dcProfiler.ContainsKey(sMethodName))
                    dcProfiler.Add(sMethodName, new dtProfiler());
                else
                    dcProfiler[sMethodName].startClock();
            }
        }

        public static void stopProfiler(string sMethodName) {
            if (!isProfilingOn) return;
            lock (dcProfiler) {
                // A stop for a name that has no timer only creates one, so no time is recorded for
                // that call.
                if (!dcProfiler.ContainsKey(sMethodName))
                    dcProfiler.Add(sMethodName, new dtProfiler());
                else
                    dcProfiler[sMethodName].stopClock();
            }
        }

        public static void logMsg(string msg) {
            if (bDebug) {
                // This locks on the sLogSinchro string object, which serialises every writer that
                // reaches this block.
                lock (sLogSinchro) {
                    if (swLog == null)
                        swLog = new System.IO.StreamWriter(getFolderForFile("", "Log") + "browseLog.txt", true);
                    swLog.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " # " + msg);
                    swLog.Flush();
                }
            }
        }

        public static string displayProfilerDurations() {
            StringBuilder sbProf = new StringBuilder(1000);
            sbProf.Append("Method: Duration \r\n");
            
            if (dcProfiler != null) {
                lock (dcProfiler) {
                    // Produces one "name:milliseconds" line per timer, after a header line.
                    foreach (string sMeth in dcProfiler.Keys) {
                        sbProf.Append(sMeth + ":" + dcProfiler[sMeth].getTotalDuration() + "\r\n");
                    }
                }
            }
            return sbProf.ToString();
        }

		public static string getFolderForFile(string siteName, string sFileType){
            string sPath = "";
            int j=0;
            // "Config" resolves to the application folder and returns here, so the "Config" test
            // in the next branch never matches.
            if (sFileType == "Config") {
                return System.Windows.Forms.Application.StartupPath.ToString() + "\\";
            } else if ((sFileType == "Sites") || (sFileType == "Config") || (sFileType == "Log") || (sFileType == "Domain") || (sFileType == "IP")) {
			    DirectoryInfo diDirector = null; 
			    diDirector = new DirectoryInfo(Utils.sRootFolder);
			    if (!diDirector.Exists)
				    diDirector.Create();
                return Utils.sRootFolder;
			} else if (sFileType == "Archive") {
                DirectoryInfo diDirector = null; 
			    diDirector = new DirectoryInfo(Utils.sRootFolder+"_Archive\\");
			    if (!diDirector.Exists)
				    diDirector.Create();
                return Utils.sRootFolder + "_Archive\\";
			} else if ((siteName != null) && (siteName != "") && ((sFileType == "Pages") || (sFileType == "Links") || (sFileType == "Aggregated") || (sFileType == "Content"))) {
				j = siteName.IndexOf('.');
				if (j>0) sPath = Utils.sRootFolder + siteName.Substring(0,1)+"\\";
				if (j>1) sPath = sPath + siteName.Substring(1,1)+"\\";
				if (j>2) sPath = sPath + siteName.Substring(2,1)+"\\";
				sPath = sPath + siteName+"\\";

				DirectoryInfo diDirector = null; 
				diDirector = new DirectoryInfo(sPath);
				if (!diDirector.Exists)
					diDirector.Create();
                return sPath;
			} else if ((siteName != null) && (siteName != "") && (sFileType == "Errors")) {
				sPath = Utils.sRootFolder + "_Errors\\";

				DirectoryInfo diDirector = null; 
				diDirector = new DirectoryInfo(sPath);
				if (!diDirector.Exists)
					diDirector.Create();
                return sPath;
			} else
                return Utils.sRootFolder;
        }
    }
}
