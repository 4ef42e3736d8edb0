/*
 * Reports on a print queue by refreshing it and polling each of its jobs once a second. Polling a
 * job stops when it shows Completed or Printed, drops out of the spooler, hits a problem state, or
 * has been read ten times. The first problem state found ends the whole call with the matching
 * status string, so Success comes back only when no job reported one. Each job can block the
 * calling thread for about nine seconds.
 */
using System.Printing;
using System.Threading;

namespace MelviTec.Services
{
    public class PrintStatus {
        public static string GetPrintQueueStatus(PrintQueue printQueue)
        {
            // Refreshes the queue so the job collection reflects the spooler's current jobs.
            printQueue.Refresh();

            using PrintJobInfoCollection printJobs = printQueue.GetPrintJobInfoCollection();
            foreach (PrintSystemJobInfo job in printJobs)
            {
                bool waitForJob = true;
                int attempts = 0;

                // Caps each job at ten reads; Completed or Printed ends the wait without counting
                // a read.
                while (waitForJob && attempts < 10)
                {
                    // Flags are tested in this order and the first match wins, so a job marked
                    // both Printing and PaperOut keeps waiting instead of returning PaperOut.
                    if ((job.JobStatus & PrintJobStatus.Completed) == PrintJobStatus.Completed ||
                        (job.JobStatus & PrintJobStatus.Printed) == PrintJobStatus.Printed)
                    {
                        waitForJob = false;
                    }
                    else if ((job.JobStatus & PrintJobStatus.Printing) == PrintJobStatus.Printing)
                    {
                        attempts = attempts + 1;
                        waitForJob = true;
                    }
                    else if ((job.JobStatus & PrintJobStatus.UserIntervention) == PrintJobStatus.UserIntervention)
                    {
                        return UserIntervention;
                    }
                    else if ((job.JobStatus & PrintJobStatus.PaperOut) == PrintJobStatus.PaperOut)
                    {
                        return PaperOut;
                    }
                    else if ((job.JobStatus & PrintJobStatus.Offline) == PrintJobStatus.Offline)
                    {
                        return Offline;
                    }
                    else if ((job.JobStatus & PrintJobStatus.Error) == PrintJobStatus.Error)
                    {
                        return Error;
                    }
                    else if ((job.JobStatus & PrintJobStatus.Deleted) == PrintJobStatus.Deleted ||
                        (job.JobStatus & PrintJobStatus.Deleting) == PrintJobStatus.Deleting)
                    {
                        return Delete;
                    }
                    else if ((job.JobStatus & PrintJobStatus.Blocked) == PrintJobStatus.Blocked)
                    {
                        return Blocked;
                    }
                    else
                    {
                        // Any other status, such as queued or spooling, also uses up a read.
                        attempts = attempts + 1;
                    }

                    // Skips the sleep once the tenth read is used, so a job costs at most nine
                    // one-second waits.
                    if (waitForJob && attempts < 10)
                    {
                        // Wait, then read the job's status again; the spooler drops a job once it
                        // has printed, so a job it no longer knows is done.
                        Thread.Sleep(1000);
                        try { job.Refresh(); }
                        catch (PrintJobException) { waitForJob = false; }
                    }
                }
            }
            return Success;
        }

        /// <summary>
        /// Possible return values of GetPrintQueueStatus.
        /// </summary>
        public static string Success = "Success";
        public static string UserIntervention = "UserIntervention";
        public static string PaperOut = "PaperOut";
        public static string Offline = "Offline";
        public static string Error = "Error";
        public static string Delete = "Delete";
        public static string Blocked = "Blocked";
    }
}
