/*
 * Command-line example that connects to one device through JaltaVia, asks it to export cloning
 * data for all categories, then reads and prints its job log. Exit code 0 means both calls
 * finished, 2 means no address was given, and 1 means the library threw an MfpIfException; other
 * exceptions are not caught here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JaltaVia;
using JaltaVia.mfpif;

namespace JaltaViaExample
{
    /// <summary>
    /// Example use of JaltaVia: exports the device's cloning data and reads its job log.
    /// Usage: JaltaViaExample.exe host:port [workfolder]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: JaltaViaExample host:port [workfolder]");
                return 2;
            }
            // With only host:port given, the work folder is "jaltavia-example" under the user's
            // temp folder; a second argument replaces it, and any further arguments are ignored.
            string work = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "jaltavia-example");
            MfpIfWrapperImpl.HandleThrowable = true;
            IMfpifWrapper device = new MfpIfWrapperImpl(new DeviceProperties(args[0]), new Uri("http://127.0.0.1/"), work, SecurityType.PlainHttp);

            try
            {
                string exported = device.ExportData(new DeviceCloningData(new List<CategoryItem> { CategoryItem.all }), "");
                Console.WriteLine("exported: " + exported);

                DeviceInfo info;
                Job[] jobs;
                bool more;
                // info, jobs and more are filled through out parameters before the lines below
                // print them.
                ResultCode result = device.getJobLog(1, 20, out info, out jobs, out more);
                Console.WriteLine("job log: " + result + " from " + info.modelname + (more ? " (more)" : ""));
                foreach (Job job in jobs)
                {
                    Console.WriteLine("  {0} {1} {2} {3} pages {4}", job.jobid, job.jobmode, job.jobresult, job.username, job.pages);
                }
                return 0;
            }
            catch (MfpIfException ex)
            {
                Console.Error.WriteLine("device error " + ex.Code + ": " + ex.Message);
                return 1;
            }
        }
    }
}
