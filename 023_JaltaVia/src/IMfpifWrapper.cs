/*
 * Declares a device-facing wrapper covering password-protected data export and import, requesting
 * an update from a file and polling its status, SimData, job log retrieval, power requests, Cancel
 * and Terminate.
 */
namespace JaltaVia {
	using System.Threading;
	using JaltaVia.mfpif;
	using JaltaVia.Server;

	public interface IMfpifWrapper {
		string ExportData(DeviceCloningData category, string password);
		bool ImportData(string xmlfilepath, string password);

		bool RequestUpdate(string filepath);
		UpdateStatus GetUpdateStatus();

		string SimData(string code);

		EventWaitHandle UpdateStatusEvent { set; get; }

		void Cancel();
		void Terminate();
		JaltaVia.mfpif.ResultCode getJobLog(ulong jobid, ulong maxresults, out DeviceInfo devinfo, out Job[] jobs, out bool moreresults);
		JaltaVia.mfpif.ResultCode managePower(RequestType request);
	}
}
