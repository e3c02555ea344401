/*
 * Checks for a newer version by downloading a version XML file in the background through Windows
 * BITS and reading it on a later call. GetVersionInfo first looks for a job with the fixed job
 * name. A transferred job is completed, its file parsed and deleted; an unfinished job is resumed.
 * A new download starts only when no result was found and no job is pending, so the first call
 * typically returns null and a later one returns the parsed info. IsUpdateRecommended compares
 * that version with this assembly's file version.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using PriveLix.Utils;

namespace PriveLix.Core
{
    using IBackgroundCopyFile = BITS.IBackgroundCopyFile;
    using IBackgroundCopyJob = BITS.IBackgroundCopyJob;
    using IBackgroundCopyManager = BITS.IBackgroundCopyManager;
    using IEnumBackgroundCopyFiles = BITS.IEnumBackgroundCopyFiles;
    using IEnumBackgroundCopyJobs = BITS.IEnumBackgroundCopyJobs;

    public class Updater
    {
        /// <summary>
        /// The display name is the only link between starting and collecting a download; any job
        /// with this name is treated as the version download.
        /// </summary>
        private const string JOB_NAME = "PriveLix Version Download";
        private const string VERSION_URL = "https://www.privelix.example/beta/version.xml";
        /// <summary>
        /// Set by CompleteVersionDownload and read by GetVersionInfo; reset at the start of each
        /// collection pass.
        /// </summary>
        private bool pendingJob;

        public Updater()
        {
        }

        public void InitiateVersionDownload()
        {
            // Create the manager.
            IBackgroundCopyManager pObj = new BITS.BackgroundCopyManager() as IBackgroundCopyManager;

            // Create the job.
            Guid guidJob;
            IBackgroundCopyJob copyJob;
            pObj.CreateJob(JOB_NAME, BITS.BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out guidJob, out copyJob);

            // GetTempFileName creates an empty, uniquely named file used as the download target;
            // it is deleted after parsing in CompleteVersionDownload, whether or not parsing
            // succeeds.
            string file = Path.GetTempFileName();

            // Add the file to the job.
            copyJob.AddFile(VERSION_URL, file);

            // Start the job.
            copyJob.Resume();
        }

        public VersionInfo CompleteVersionDownload()
        {
            VersionInfo versionInfo = null;
            pendingJob = false;

            IBackgroundCopyManager pObj = new BITS.BackgroundCopyManager() as IBackgroundCopyManager;
            IEnumBackgroundCopyJobs jobList;
            // Flags of 0 list only the current user's BITS jobs.
            pObj.EnumJobs(0, out jobList);

            uint fetchedCount;
            IBackgroundCopyJob job;
            // Jobs are fetched one at a time, and the loop ends when a fetch returns no job.
            jobList.Next(1, out job, out fetchedCount);
            while (fetchedCount == 1)
            {
                string displayName;
                job.GetDisplayName(out displayName);
                if (displayName == JOB_NAME)
                {
                    try
                    {
                        BITS.BG_JOB_STATE state;
                        job.GetState(out state);
                        // Only a transferred job has a finished file to read.
                        if (state == BITS.BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                        {
                            IEnumBackgroundCopyFiles fileList;
                            job.EnumFiles(out fileList);

                            uint fetchedFilesCount;
                            IBackgroundCopyFile file;
                            // Only the first file is taken; jobs started by
                            // InitiateVersionDownload hold exactly one.
                            fileList.Next(1, out file, out fetchedFilesCount);

                            string filename;
                            file.GetLocalName(out filename);
                            // Complete must come before reading, because BITS makes the downloaded
                            // file available under its local name only when the job is completed.
                            job.Complete();

                            try
                            {
                                versionInfo = ParseVersionInfo(filename);
                            }
                            finally
                            {
                                File.Delete(filename);
                            }
                            // Stops at the first transferred job; other jobs with the same name
                            // stay queued.
                            break;
                        }
                        else
                        {
                            // Any other state is resumed and counted as pending, which prevents
                            // GetVersionInfo from starting a duplicate download.
                            job.Resume();
                            pendingJob = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing job is logged and cancelled, so a later call can start a fresh
                        // download if nothing else is pending.
                        Log.ReportException(e);
                        job.Cancel();
                    }
                }
                jobList.Next(1, out job, out fetchedCount);
            }
            return versionInfo;
        }

        public VersionInfo GetVersionInfo()
        {
            VersionInfo versionInfo = CompleteVersionDownload();
            // Example: the first call finds no job, returns null and starts a download. Calls
            // during the transfer resume the job and start nothing. The call after the transfer
            // returns the parsed info.
            if (versionInfo == null && !pendingJob)
            {
                InitiateVersionDownload();
            }
            return versionInfo;
        }

        private static VersionInfo ParseVersionInfo(string versionFileName)
        {
            using (TextReader reader = new StreamReader(versionFileName))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(VersionInfo));
                return (VersionInfo)serializer.Deserialize(xmlReader);
            }
        }

        public bool IsUpdateRecommended(VersionInfo versionInfo)
        {
            Assembly assembly = GetType().Assembly;
            Object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);

            // Requires an AssemblyFileVersion attribute on this assembly. Versions compare
            // component by component, so 2.1.0 is newer than 2.0.9.
            Version currentVersion = new Version(((AssemblyFileVersionAttribute)attributes[0]).Version);
            return versionInfo.Version > currentVersion;
        }
    }
}
