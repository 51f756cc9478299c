using System;
using System.Windows.Forms;
using System.Threading;
using Velrazo.Core.Services.Log;

namespace Velrazo.Exceptions
{
    /// <summary>
    /// Static, so mail settings and the report file name are shared by every exception dialog in
    /// the process.
    /// </summary>
    public static class PxExceptionManager
    {
        private static string _fileName = string.Empty;
        public static string FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Call once, before the first window is created, or SetUnhandledExceptionMode throws; each
        /// further call adds the handlers again, showing one dialog per registration.
        /// </summary>
        public static void MenageException(string filename, bool all)
        {
            Application.ThreadException += new ThreadExceptionEventHandler(App_ThreadException);
            // CatchException routes UI-thread exceptions to ThreadException instead of ending the
            // process.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // With all, exceptions on other threads reach the dialog too, but the runtime ends the
            // process after that event whatever the user picks.
            if (all)
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // An empty file name means the dialog writes no report file.
            _fileName = filename;
        }


        private static bool _useDefaultMailProgram = true;
        public static bool UseDefaultMailProgram
        {
            get
            {
                return _useDefaultMailProgram;
            }
            set
            {
                _useDefaultMailProgram = value;
            }
        }
        private static string _mailFrom = string.Empty;
        public static string MailFrom
        {
            get
            {
                return _mailFrom;
            }
            set
            {
                _mailFrom = value;
            }
        }
        private static string _mailTo = string.Empty;
        public static string MailTo
        {
            get
            {
                return _mailTo;
            }
            set
            {
                _mailTo = value;
            }
        }

        private static string _mailSubject = "Errore programma";
        public static string MailSubject
        {
            get
            {
                return _mailSubject;
            }
            set
            {
                _mailSubject = value;
            }
        }


        private static string _mailBody = "Dati errore programma";
        public static string MailBody
        {
            get
            {
                return _mailBody;
            }
            set
            {
                _mailBody = value;
            }
        }

        private static string _smtpHostAddr = string.Empty;
        public static string SmtpHostAddr
        {
            get
            {
                return _smtpHostAddr;
            }
            set
            {
                _smtpHostAddr = value;
            }
        }

        private static int _smtpHostPort = 25;
        public static int SmtpHostPort
        {
            get
            {
                return _smtpHostPort;
            }
            set
            {
                _smtpHostPort = value;
            }
        }

        private static bool _smtpUseSSL = true;
        public static bool SmtpUseSSL
        {
            get
            {
                return _smtpUseSSL;
            }
            set
            {
                _smtpUseSSL = value;
            }
        }

        private static string _smtpUser = string.Empty;
        public static string SmtpUser
        {
            get
            {
                return _smtpUser;
            }
            set
            {
                _smtpUser = value;
            }
        }

        private static string _smtpPassword = string.Empty;
        public static string SmtpPassword
        {
            get
            {
                return _smtpPassword;
            }
            set
            {
                _smtpPassword = value;
            }
        }

        private static void App_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Logged before the dialog, so the record exists even if showing it fails.
            PxLogService.Error(e.Exception.Message,e.Exception);
            PxExceptionForm _dlg = new PxExceptionForm();
            _dlg.Exception = e.Exception;
            _dlg.SendData += new SendData(Dlg_SendData);
            // Only Continua (OK) resumes; Chiudi, Invia or closing the window give Cancel and end
            // the application.
            if (_dlg.ShowDialog() == DialogResult.OK)
            {
                return;
            }

            // Listeners run before Application.Exit starts closing forms.
            RaiseCloseApplication();
            Application.Exit();

        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            System.Exception ex = e.ExceptionObject as System.Exception;
            PxLogService.Error(ex.Message,ex);
            PxExceptionForm _dlg = new PxExceptionForm();
            _dlg.Exception = ex;
            _dlg.SendData += new SendData(Dlg_SendData);
            if (_dlg.ShowDialog() == DialogResult.OK)
            {
                return;
            }


            RaiseCloseApplication();
            Application.Exit();
        }

        /// <summary>
        /// Forwards with a null sender; the dialog counts this as sent even when no one subscribes
        /// to SendData.
        /// </summary>
        static void Dlg_SendData(object sender, string mailto, string mailobject, string mailbody, string attachname)
        {
            RaiseSendData(mailto, mailobject, mailbody, attachname);
        }

        public static event CloseApplication CloseApplication;
        private static void RaiseCloseApplication()
        {
            if (CloseApplication != null)
                CloseApplication(null, EventArgs.Empty);
        }

        public static event SendData SendData;
        private static void RaiseSendData(string mailto, string mailobject, string mailbody, string attachname)
        {
            if (SendData != null)
                SendData(null, mailto, mailobject, mailbody, attachname);
        }
    }
}
