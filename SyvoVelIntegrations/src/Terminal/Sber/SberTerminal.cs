/*
 * Runs card operations on a pinpad through the native Pilot library. Every call goes through one
 * static lock, so a second concurrent call fails at once with a busy error instead of waiting.
 * Error codes go through CheckError, which accepts 0 and 4353 and turns other codes into localized
 * exceptions. After an operation the slip is copied from unmanaged memory, freed, cut down and
 * stored with the RRN, to be read once through GetCheck and GetRRN. Nothing in the async methods
 * is awaited, so they run wholly on the calling thread.
 */
using SyvoVel.Integrations.Models.Terminal;
using SyvoVel.Localization;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.Terminal.Sber
{
    public class SberTerminal : ITerminal
    {
        /// <summary>
        /// Codes that CheckError treats specially; both ERROR_OK and ERROR_OK_EXECUTING count as
        /// success.
        /// </summary>
        private const int ERROR_OK = 0;
        private const int ERROR_OK_EXECUTING = 4353;
        private const int ERROR_OPERATION_CANCELED_BY_USER = 2000;
        private const int ERROR_TIMEOUT = 2002;
        private const int ERROR_PINPAD_BUSY = 115;

        private string LastRRN { get; set; }
        private string LastCheck { get; set; }
        
        /// <summary>
        /// Returns the library's raw test result without passing it through CheckError.
        /// </summary>
        public int CheckConnection()
        {
            return ExecuteExclusive(() => Pilot.TestPinpad());
        }

        public async Task<string> GetTerminalID()
        {
            var outputTerminalID = new System.Text.StringBuilder();
            // The library answers 1 on success and 0 on an error.
            if (ExecuteExclusive(() => Pilot.GetTerminalID(outputTerminalID)) != 1)
                throw new Exception(string.Format(Strings.Sber_Error, 0));
            return outputTerminalID.ToString();
        }

		/// <summary>
		/// Static, so the exclusion covers all instances in the process.
		/// </summary>
		static readonly object PinpadLock = new object();

		private static int ExecuteExclusive(Func<int> action)
		{
			// TryEnter with no timeout does not wait: if another call holds the lock, this one
			// throws the busy message.
			if (!Monitor.TryEnter(PinpadLock))
				throw new Exception(Strings.Sber_Busy);
			try
			{
				return action();
			}
			finally
			{
				// Released in finally, so an exception from the library call cannot leave the
				// pinpad locked.
				Monitor.Exit(PinpadLock);
			}
		}

		public async Task<int> CloseShift()
        {
            // Stays -1 only if CheckError throws, and in that case it is never returned.
            int result = -1;
            AuthAnswer authAnswer = new AuthAnswer();
            CheckError(() => result = Pilot.CloseShift(ref authAnswer));
            // The slip is taken from the answer, and its unmanaged memory freed, before it is
            // stored.
            string slip = GlobalFree(authAnswer);
            SetCheck(slip);
            return result;
        }

        private static void CheckError(Func<int> action)
        {
            int error = ExecuteExclusive(action);
            // 4353 returns quietly, like 0. Codes 2000, 2002 and 115 get their own messages, and
            // any other non-zero code gets the generic message with the code in it.
            if (error == ERROR_OK_EXECUTING) return;
            if (error == ERROR_OPERATION_CANCELED_BY_USER) throw new Exception(Strings.Sber_UserCancel);
            if (error == ERROR_TIMEOUT) throw new Exception(Strings.Sber_Timeout);
            if (error == ERROR_PINPAD_BUSY) throw new Exception(string.Format(Strings.Sber_PinpadBusy, error));
            if (error != ERROR_OK) throw new Exception(string.Format(Strings.Sber_Error, error));
        }

        public async Task<int> Payment(Models.Terminal.TerminalRequest request)
        {
            // The amount goes in hundredths and is truncated, so 150.50 becomes 15050.
            var authAnswer = new AuthAnswer13()
            {
                ans = new AuthAnswer()
                {
                    TransactionType = TransactionType.Purchase,
                    Amount = (int)(request.Sum * 100)
                }
            };
            // Returns the error code field of the answer the library filled in; failures have
            // already thrown inside CheckError.
            return Operation(authAnswer, null).ErrorCode;
        }

        public async Task<int> Return(Models.Terminal.TerminalRequest request)
        {
            var authAnswer = new AuthAnswer13()
            {
                ans = new AuthAnswer()
                {
                    TransactionType = TransactionType.Refund,
                    Amount = (int)(request.Sum * 100)
                }
            };
            return Operation(authAnswer, null).ErrorCode;
        }

        public async Task<int> ReturnRRN(Models.Terminal.TerminalRequest request)
        {
            var authAnswer = new AuthAnswer13()
            {
                ans = new AuthAnswer()
                {
                    TransactionType = TransactionType.Refund,
                    Amount = (int)(request.Sum * 100)
                },
                RRN = request.RRN.ToString()
            };
            // Unlike Payment and Return, this passes "QSELECT" as the track2 argument, together
            // with the earlier RRN set above.
            return Operation(authAnswer, "QSELECT").ErrorCode;
        }

        public AuthAnswer13 Operation(AuthAnswer13 answer, string track2)
        {
            // The answer is passed by ref, so the library fills it, and the filled copy is what is
            // read below and returned.
            CheckError(() => Pilot.Operation(track2, ref answer));

            string slip = GlobalFree(answer.ans);
            Trace.WriteLine(slip);
            SetCheck(slip);
            SetRRN(answer.RRN);
            return answer;
        }

        public void ShowQrCodeDisplay(string pQrCode)
        {
            CheckError(() => Pilot.ShowQrCode(pQrCode));
        }

        /// <summary>
        /// Copies the ANSI slip from Cheque and frees it through the library. A zero pointer gives
        /// null, and then nothing is freed.
        /// </summary>
        private static string GlobalFree(AuthAnswer answer)
        {
            string slip = Marshal.PtrToStringAnsi(answer.Cheque);
            if (slip != null)
            {
                Pilot.GlobalFree(answer.Cheque);
            }
            return slip;
        }

        public void SuspendTransaction(int amount)
        {
            CheckError(() => Pilot.SuspendTransaction(amount, null));
        }

        public void CommitTransaction(int amount)
        {
            CheckError(() => Pilot.CommitTransaction(amount, null));
        }

        public void RollBackTransaction(int amount)
        {
            CheckError(() => Pilot.RollBackTransaction(amount, null));
        }

        private void SetRRN(string rrn)
        {
            LastRRN = rrn;
        }

        public string GetRRN()
        {
            string result = LastRRN;
            LastRRN = "";
            return result;
        }

        /// <summary>
        /// Keeps only the text before the first "~S" and strips "~Q" markers; no slip gives an
        /// empty one.
        /// </summary>
        private void SetCheck(string slip)
        {
            // Example: "TEXT~QMORE ~Ssig" is cut to "TEXT~QMORE " and becomes "TEXTMORE".
            slip = slip ?? string.Empty;
            int signatureIndex = slip.IndexOf("~S");
            LastCheck = slip.Substring(0, (signatureIndex == -1) ? slip.Length : signatureIndex).Replace("~Q", "").TrimEnd();
        }

        public string GetCheck()
        {
            // Read-once, like GetRRN: a second call returns "".
            string result = LastCheck;
            LastCheck = "";
            return result;
        }

        public void GetReport()
        {
            var authAnswer = new AuthAnswer() { TransactionType = TransactionType.None };
            // The statistics call's own return value is ignored. Returning 0 means
            // ExecuteExclusive fails here only when the lock is busy.
            ExecuteExclusive(() =>
			{
				Pilot.GetStatistics(ref authAnswer);
				return 0;
			});
            Trace.WriteLine(GlobalFree(authAnswer));
            // Runs after the lock above is released, so it takes the lock again; its result is
            // discarded.
            CheckConnection();
        }
    }
}
