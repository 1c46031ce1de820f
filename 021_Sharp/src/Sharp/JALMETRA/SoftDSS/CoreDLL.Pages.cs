/*
 * Edits the pages of jobs that are looked up by id. It can remove a page, move or copy a page
 * within one job or between two jobs, and record a page's rotation. Each public edit takes the job
 * lock and checks the ids and page numbers against outPageEnd. It then renames, copies or deletes
 * page folders, and only on success adjusts outPageEnd and passes the preview work to helpers.
 * Results are int codes with 0 for success. When a file-system call throws, the error is logged
 * and the log's own code is returned if it is non-zero, or SoftDSS_E_FOLDER otherwise.
 */
using System;
using System.IO;

namespace Sharp.JALMETRA.SoftDSS
{
    /// <summary>
    /// Page edits on open jobs. Each page is the folder Pages\P{n:D4} of its job with a preview
    /// file PreviewImage{n:D4}; the folders are changed first, then the page count, then the
    /// previews. The worker holds m_pcsJob while it handles a request, so an edit waits for the
    /// page in hand.
    /// </summary>
    internal partial class CoreDLL
    {
        /// <summary>
        /// Builds the folder path for one page, zero-padded to at least four digits. For example,
        /// page 7 gives P0007 under pagesDir, while page 12345 keeps all five digits, because D4
        /// sets only a minimum width.
        /// </summary>
        private static string pageDirPath(string pagesDir, int page)
        {
            return Path.Combine(pagesDir, String.Format(@"P{0:D4}", page));
        }

        /// <summary>
        /// Renumbers the page folders from..to by delta (+1 or -1), in the order that keeps each
        /// target name free.
        /// </summary>
        private int shiftPageDirs(string pagesDir, int from, int to, int delta)
        {
            // Walks from the end that moves into a free slot first. Shifting pages 3..5 up moves
            // P0005 to P0006, then P0004 to P0005, then P0003 to P0004. Shifting pages 4..6 down
            // moves P0004 to P0003 first. When from is greater than to, as when the last page is
            // removed, the loop runs zero times.
            int first = delta > 0 ? to : from;
            int last = delta > 0 ? from : to;
            int step = delta > 0 ? -1 : 1;
            for (int page = first; delta > 0 ? page >= last : page <= last; page += step)
            {
                try
                {
                    // Directory.Move throws if the target already exists or the source is missing,
                    // so the order of the walk matters.
                    Directory.Move(pageDirPath(pagesDir, page), pageDirPath(pagesDir, page + delta));
                }
                catch (Exception ex)
                {
                    // The walk stops at the first failure, and folders moved before it stay at
                    // their new names.
                    int errBak = m_workerlogFile.OutputLog("!!!!!error!!!!!\r\nFolder Shift Exception!!\r\n\t" + ex.Message + "\r\n");
                    return errBak != 0 ? errBak : SoftDSS_E_FOLDER;
                }
            }
            return 0;
        }

        private unsafe string pagesDirOf(_JobParam* pJobParam)
        {
            // The job's preImgList field, a native string, is read as the path of the pages
            // folder.
            return SoftDssApp_Main.SoftDssApp_Main_NativeMethods.ToManagedString(&pJobParam->preImgList);
        }

        public unsafe int jobPageRemove(int jobId, int targetPageNum)
        {
            // The lock is left in the finally block, so every return path, including the early
            // ones, releases it.
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsJob);
            try
            {
                _JobParam* pJobParam = findJobParam(jobId);
                if (pJobParam == null)
                {
                    return SoftDSS_E_INVALID_JOBID;
                }
                // Only existing pages 1..outPageEnd can be removed.
                if (targetPageNum < 1 || targetPageNum > pJobParam->outPageEnd)
                {
                    return SoftDSS_E_INVALID_PARAMS;
                }

                string pagesDir = pagesDirOf(pJobParam);
                // The target folder is deleted first so that the downward shift has a free slot.
                // Removing page 2 of 4 deletes P0002, then moves P0003 to P0002 and P0004 to
                // P0003.
                int resFunc = singlePageDirRemove(pageDirPath(pagesDir, targetPageNum));
                if (resFunc == 0)
                {
                    resFunc = shiftPageDirs(pagesDir, targetPageNum + 1, pJobParam->outPageEnd, -1);
                }
                if (resFunc != 0)
                {
                    return resFunc;
                }
                // The count drops only after every folder step has succeeded, so a failed edit
                // leaves outPageEnd unchanged.
                pJobParam->outPageEnd--;
                return removePreviewFile(pJobParam, targetPageNum);
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsJob);
            }
        }

        public unsafe int jobPageMove_sameJobId(int jobId, int sourcePageNum, int destinationPageNum)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsJob);
            try
            {
                _JobParam* pJobParam = findJobParam(jobId);
                if (pJobParam == null)
                {
                    return SoftDSS_E_INVALID_JOBID;
                }
                // The destination may be outPageEnd + 1, which means after the last page.
                if (sourcePageNum < 1 || sourcePageNum > pJobParam->outPageEnd
                    || destinationPageNum < 1 || destinationPageNum > pJobParam->outPageEnd + 1)
                {
                    return SoftDSS_E_INVALID_PARAMS;
                }
                // Moving a page onto itself returns 0 without touching the disk.
                if (sourcePageNum == destinationPageNum)
                {
                    return 0;
                }

                // Forward and backward moves use different folder helpers. The backward case
                // passes true to the same helper that the copy path calls with false.
                int resFunc = sourcePageNum < destinationPageNum
                    ? renamePrevDirectory_SameJob(sourcePageNum, destinationPageNum, pJobParam)
                    : renameBackDirectory_SameJob(sourcePageNum, destinationPageNum, pJobParam, true);
                if (resFunc != 0)
                {
                    return resFunc;
                }
                // A move within one job leaves the page count unchanged, so only the previews are
                // rearranged after the folders.
                return movePreviewFile_sameJobId(pJobParam, sourcePageNum, destinationPageNum);
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsJob);
            }
        }

        public unsafe int jobPageCopy_sameJobId(int jobId, int sourcePageNum, int destinationPageNum)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsJob);
            try
            {
                _JobParam* pJobParam = findJobParam(jobId);
                if (pJobParam == null)
                {
                    return SoftDSS_E_INVALID_JOBID;
                }
                if (sourcePageNum < 1 || sourcePageNum > pJobParam->outPageEnd
                    || destinationPageNum < 1 || destinationPageNum > pJobParam->outPageEnd + 1)
                {
                    return SoftDSS_E_INVALID_PARAMS;
                }

                // The folders shift with the page count before the copy; the previews with the
                // count after it.
                int resFunc = renameBackDirectory_SameJob(sourcePageNum, destinationPageNum, pJobParam, false);
                if (resFunc != 0)
                {
                    return resFunc;
                }
                // The count is raised only after the folder step succeeds, so
                // copyPreviewFile_sameJobId sees the enlarged count.
                pJobParam->outPageEnd++;
                return copyPreviewFile_sameJobId(pJobParam, sourcePageNum, destinationPageNum);
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsJob);
            }
        }

        public unsafe int jobPageMove(int sourceJobId, int sourcePageNum, int destinationJobId, int destinationPageNum)
        {
            // The move flag is the only difference between this and jobPageCopy.
            return jobPageTransfer(sourceJobId, sourcePageNum, destinationJobId, destinationPageNum, true);
        }

        public unsafe int jobPageCopy(int sourceJobId, int sourcePageNum, int destinationJobId, int destinationPageNum)
        {
            return jobPageTransfer(sourceJobId, sourcePageNum, destinationJobId, destinationPageNum, false);
        }

        /// <summary>
        /// Puts a copy of a page of one job at destinationPageNum of another; a move then removes
        /// it from the source job.
        /// </summary>
        private unsafe int jobPageTransfer(int sourceJobId, int sourcePageNum, int destinationJobId, int destinationPageNum, bool move)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsJob);
            try
            {
                _JobParam* pSource = findJobParam(sourceJobId);
                _JobParam* pDestination = findJobParam(destinationJobId);
                if (pSource == null || pDestination == null)
                {
                    return SoftDSS_E_INVALID_JOBID;
                }
                // The source page must exist in the source job, and the destination may be one
                // past the destination job's last page.
                if (sourcePageNum < 1 || sourcePageNum > pSource->outPageEnd
                    || destinationPageNum < 1 || destinationPageNum > pDestination->outPageEnd + 1)
                {
                    return SoftDSS_E_INVALID_PARAMS;
                }

                string sourcePages = pagesDirOf(pSource);
                string destinationPages = pagesDirOf(pDestination);
                // Opens a gap at destinationPageNum in the destination job. If it has 3 pages and
                // the insert is at 2, P0003 moves to P0004 and P0002 to P0003, and P0002 is then
                // filled by the copy. At outPageEnd + 1 the shift does nothing.
                int resFunc = shiftPageDirs(destinationPages, destinationPageNum, pDestination->outPageEnd, 1);
                if (resFunc == 0)
                {
                    // singlePageCopy takes the destination folder first and the source folder
                    // second.
                    resFunc = singlePageCopy(pageDirPath(destinationPages, destinationPageNum), pageDirPath(sourcePages, sourcePageNum));
                }
                if (resFunc == 0 && move)
                {
                    // For a move, the source folder is deleted and the pages after it shift down
                    // one, in the same way as jobPageRemove.
                    resFunc = singlePageDirRemove(pageDirPath(sourcePages, sourcePageNum));
                    if (resFunc == 0)
                    {
                        resFunc = shiftPageDirs(sourcePages, sourcePageNum + 1, pSource->outPageEnd, -1);
                    }
                }
                // Any failure returns before either page count changes.
                if (resFunc != 0)
                {
                    return resFunc;
                }

                // The destination count rises for both copy and move. The source count falls only
                // for a move, and does so before movePreviewFile runs.
                pDestination->outPageEnd++;
                if (!move)
                {
                    return copyPreviewFile(pSource, pDestination, sourcePageNum, destinationPageNum);
                }
                pSource->outPageEnd--;
                return movePreviewFile(pSource, pDestination, sourcePageNum, destinationPageNum);
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsJob);
            }
        }

        /// <summary>
        /// Records the page's turn and fine skew in rotation.txt of its folder; the output step
        /// applies them.
        /// </summary>
        public unsafe int jobPageRotate(int jobId, int targetPageNum, Rotation rotation, short skewAngle)
        {
            SoftDssApp_Main.SoftDssApp_Main_NativeMethods.EnterCriticalSection(m_pcsJob);
            try
            {
                _JobParam* pJobParam = findJobParam(jobId);
                if (pJobParam == null)
                {
                    return SoftDSS_E_INVALID_JOBID;
                }
                if (targetPageNum < 1 || targetPageNum > pJobParam->outPageEnd)
                {
                    return SoftDSS_E_INVALID_PARAMS;
                }

                try
                {
                    // Overwrites rotation.txt with the rotation's integer value and the skew
                    // separated by a space. For example, a rotation whose value is 1 and a skew of
                    // -3 are written as "1 -3".
                    File.WriteAllText(Path.Combine(pageDirPath(pagesDirOf(pJobParam), targetPageNum), "rotation.txt"),
                        ((int)rotation).ToString() + " " + skewAngle.ToString());
                }
                catch (Exception ex)
                {
                    // Write failures are logged and mapped to a code in the same way as folder
                    // shifts.
                    int errBak = m_workerlogFile.OutputLog("!!!!!error!!!!!\r\nPage Rotate Exception!!\r\n\t" + ex.Message + "\r\n");
                    return errBak != 0 ? errBak : SoftDSS_E_FOLDER;
                }
                return 0;
            }
            finally
            {
                SoftDssApp_Main.SoftDssApp_Main_NativeMethods.LeaveCriticalSection(m_pcsJob);
            }
        }
    }
}
