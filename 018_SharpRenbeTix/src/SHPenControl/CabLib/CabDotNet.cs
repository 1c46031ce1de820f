/*
 * Builds one cabinet file with MsZip compression from a list of file paths. MakeCab puts a
 * ClientState into the compressor's UserData, hooks the four progress handlers and sets the
 * cabinet parameters. It then adds each file under its bare name and flushes the folder after each
 * one, and flushes the cabinet at the end. Any exception, including an empty list, is rethrown
 * through SHPenException.Get.
 */
using System;
using System.IO;
using System.Collections;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenControl.CabLib
{
	internal class CabDotNet
	{	
		internal class ClientState
		{
			  internal int totalCompressedSize;
			  internal int totalUncompressedSize;
		}

		#region private constant
		private const int FolderThreshold = 900000; // 90 00 00
		/// <summary>
		/// Equals int.MaxValue, so the cabinet size limit is as large as an int allows.
		/// </summary>
		private const int MediaSize = 0x7FFFFFFF; // 214748 3647
		#endregion // constant

		#region public function
		public static void MakeCab(ArrayList args, string cabDir, string cabName)
		{
			try
			{
				// Thrown inside the try, so the catch below passes it through SHPenException.Get
				// as well.
				if (args.Count == 0) throw new SHPenException(SHPenException.Errors.Parameter);

				// client data
				ClientState st = new ClientState();
				st.totalCompressedSize = 0;
				st.totalUncompressedSize = 0;

				CabCompressor cabComp = new CabCompressor();
				cabComp.UserData = st;
				cabComp.FilePlaced += cabComp_FilePlaced;
				cabComp.FileAdded += cabComp_FileAdded;
				cabComp.FolderComplete += cabComp_FolderComplete;
				cabComp.CabinetComplete += cabComp_CabinetComplete;

				setCabParameters(cabComp, cabDir, cabName);

				int allCount = 0;
				// Each element is cast to string, so a non-string entry throws
				// InvalidCastException, which is then wrapped.
				foreach (string file in args)
				{
					// The directory is dropped, so two inputs with the same file name in different
					// directories get the same name inside the cabinet.
					string next = new FileInfo(file).Name;
					allCount++;

					cabComp.AddFile(file, next, false, FciCompression.MsZip);

					// Flushing after each AddFile closes the current folder, so each file gets its
					// own folder.
					cabComp.FlushFolder();
					System.Threading.Thread.Sleep(10);
				}
				cabComp.FlushCabinet();
			}
			catch (Exception e)
			{
				throw SHPenException.Get(e);
			}
		}
		#endregion

		#region private
		private static void setCabParameters(CabCompressor cabComp, string outDir, string outFile)
		{
			cabComp.CabInfo.MaxCabinetSize = MediaSize;
			cabComp.CabInfo.MaxFolderSize = FolderThreshold;
			cabComp.CabInfo.HeaderReserve = 0; // no reserved area.
			cabComp.CabInfo.FolderReserve = 0; // no reserved area.
			cabComp.CabInfo.DataReserve = 0; // no reserved area.
			cabComp.CabInfo.CabinetNumber = 1;
			cabComp.CabInfo.DiskNumber = 0;
			cabComp.CabInfo.SetId = 12345;

			cabComp.CabInfo.CabPath = outDir;
			// storeCabName returns outFile unchanged, so the cabinet is named exactly as the
			// caller passed it.
			cabComp.CabInfo.CabName = storeCabName(cabComp.CabInfo.CabinetNumber, outFile);
		}

		private static string storeCabName(int iCab, string cabName)
		{
			return cabName;
		}
		#endregion
		#region FCI client routine
		private static void cabComp_FilePlaced(object sender, FilePlacedEventArgs e)
		{
			Continuation cont = e.Continuation;
			e.Result = 0;
		}

		private static void cabComp_FileAdded(object sender, ProgressEventArgs e)
		{
			// UserData is the ClientState set in MakeCab, so the totals add up across all files.
			ClientState cs = (ClientState)e.UserData;
			cs.totalCompressedSize = cs.totalCompressedSize + e.CompressedBlockSize;
			cs.totalUncompressedSize = cs.totalUncompressedSize + e.UncompressedBlockSize;

			e.Result = 0;
		}

		private static void cabComp_FolderComplete(object sender, ProgressEventArgs e)
		{
			GetPercentage(e.FolderBytesCopied, e.FolderSize);

			e.Result = 0;
		}

		private static int GetPercentage(int a, int b)
		{
			// A zero size gives 0; otherwise integer percent, e.g. 450000 of 900000 gives 50.
			if (b == 0) return 0;
			return a * 100 / b;
		}

		private static void cabComp_CabinetComplete(object sender, ProgressEventArgs e)
		{
			e.Result = 0;
		}
		#endregion
	}
}
