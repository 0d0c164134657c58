using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Globalization;

using PritaFen.CommClient;

using JalteTra;

using ZetaLongPaths;

using NAT.INFRA;
using System.Security.Authentication;

using CSWindowsServiceRecoveryProperty;

using Dalvonia;

namespace PritaFen
{
	public class PritaFen : ServiceBase
	{
		public static int nSessionId = -1;
		private Logger oLogger = null;
		private CommClient.CommClient _commClient;
       

        private enum Actions
        {
            None = -1,
            CheckUsersElapsed = 0
        }

		private string m_sDalvoniaExePath;
        private string m_sQuavaNixExePath;
		private static string PROCESSNAME = "Dalvonia";
		private static string RESTOREPROCESSNAME = "QuavaNix";

		private Actions _currentAction = Actions.None;

		private ManualResetEvent m_evtTerminateSignal = new ManualResetEvent(false);
		Thread m_threadMessageReceiver;
		private System.Threading.Timer _checkInstallerTimer;
		private Thread _ServiceStartThread;
		private Thread _ServiceStartupThread;
		private UserProcess.ProcessStarter m_process;

		private UserSession m_UserSession = null;
		private AutoResetEvent userCheckEvent = new AutoResetEvent(false);

		private object _sessionCheckLock = new object();
		const int _userCheckTime = 900000;//15 minutes

		protected MyCallBack On_Request;
		private const uint INFINITE = 0xFFFFFFFF;

		private System.ComponentModel.IContainer components = null;

		public delegate void CheckSessionDelegate(int nSessionId,bool bIsLogin);

		public static event CheckSessionDelegate _eventCheckSession;

		private sealed class StringOnlyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				throw new SerializationException("Unexpected type in message: " + typeName);
			}
		}

		private bool IsServer(bool bForceFEaturesReload = false)
		{
			try
			{
                var s = Settings.GetInstance();
                if (bForceFEaturesReload)
                {
                    if (!s.LoadFeaturesXML())
                    {
                        LogToFile("failed loading features", LogActionStatus.ACTION_SUCCESS);
                    }
                }

                return s.IsServerMode();
			}
			catch
			{
				return false;
			}
		}

		private void LogToEventViewer(string sMessage, EventLogEntryType type = EventLogEntryType.Information)
		{
			try
			{
				string Source = Settings.GetInstance()._brandingVars.IsBranded ? Settings.GetInstance()._brandingVars.ProductName + "Service" : "PritaFen";
				if (!EventLog.SourceExists(Source))
				{
					System.Diagnostics.EventLog.CreateEventSource(Source, "Application");
				}

				EventLog.WriteEntry(Source, sMessage, type);
			}
			catch (Exception)
			{
			}

		}

        private void LogToFile(string sMessage, LogActionStatus stat = LogActionStatus.ACTION_SUCCESS, LogActionType type = LogActionType.ERROR)
        {
            try
            {
                if (oLogger != null)
                {
                    oLogger.LogToFile(sMessage, stat, type);
                }
                
            }
            catch (Exception ex)
            {

            }
        }

        private void LogException(string sMessage , Exception ex)
        {
            try
            {
                if (oLogger != null)
                {
                    oLogger.LogException(sMessage, ex);
                }
            }
            catch (Exception ex1)
            {
            }
        }

		public PritaFen()
		{
			InitializeComponent();
			CanHandleSessionChangeEvent = true;
			CanStop = true;
		}

		static void CheckInstallerCallback(Object objectState)
		{
			EventLog eventLog = new EventLog("MyServiceLog", "workstation.example", "MyService");

			eventLog.WriteEntry("MyService is polling");
		}


        private void LogonInstaller()
        {
            string sUsername="", sDomain="", sPassword="", sSID="";

            LogToFile("Querying user session", LogActionStatus.ACTION_SUCCESS);

            if (UserSession.QueryCredentials(ref sUsername, ref sPassword, ref sDomain, ref sSID, UserSession.CredFileName))
            {
                LogToFile("User session queried successfully", LogActionStatus.ACTION_SUCCESS);

                m_UserSession = new UserSession(sUsername, sPassword, sDomain, sSID);

                LogToFile("new user session created", LogActionStatus.ACTION_SUCCESS);

                //logon the user
                LogToFile("Modifying process privilages", LogActionStatus.ACTION_SUCCESS);

                bool bRes = false;
                bRes = Privilege.ModifyProcessPrivilege("SeTcbPrivilege", true);

                LogToFile("process previlages modified: " + bRes.ToString(), LogActionStatus.ACTION_SUCCESS);

                if (bRes == true)
                {
                    m_UserSession.SetLogger(this.oLogger);

                    if (m_UserSession.LogOn())
                    {

                        LogToFile("User " + sUsername + " Logged on Successfully. ", LogActionStatus.ACTION_SUCCESS);

                        //loadprofile now
                        string sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        
                        try
                        {
                            if (m_UserSession.LoadProfile() == true)
                            {
                                sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                                LogToFile("After LoadProfile : Common Application data path  " + sPath, LogActionStatus.ACTION_SUCCESS);

					            if (m_UserSession.Impersonate() == true)
					            {
						            sPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                                    LogToFile("After Impersonate : Common Application data path  " + sPath, LogActionStatus.ACTION_SUCCESS);

                                    #region mapped drives

                                    try
                                    {
                                        LogToFile("Try Connecting Mapped Drives... ", LogActionStatus.ACTION_SUCCESS);
                                        if (!m_UserSession.ConnectAllMappedDrives())
                                        {
                                            LogToFile("Failed to connect mapped drives", LogActionStatus.ACTION_SUCCESS);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogToFile("Exception while connecting mapped drives: " + ex.Message, LogActionStatus.ACTION_SUCCESS);
                                    }

                                    #endregion
                                }
                                else
                                {
                                    LogToFile("Failed to impersonate User Profile ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogToFile("Failed to impersonate User Profile ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
                        }

					}
				}
			}
		}

		public bool VerifyUser(string username, string password, string domain, string SID)
		{

			bool bRes = false;

			#region

			try
			{
				//ACL the security attribute
				CommonWin32.SECURITY_ATTRIBUTES secAttr;
				IntPtr pSecDesc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CommonWin32.SECURITY_DESCRIPTOR)));
                     

				secAttr.nLength = Marshal.SizeOf(typeof(CommonWin32.SECURITY_ATTRIBUTES));
				secAttr.bInheritHandle = true;
				secAttr.pSecurityDescriptor = pSecDesc;

				CommonWin32.InitializeSecurityDescriptor(pSecDesc, 1);
				CommonWin32.SetSecurityDescriptorDacl(pSecDesc, true, IntPtr.Zero, false);

				LogToFile("User session queried successfully", LogActionStatus.ACTION_SUCCESS);

				m_UserSession = new UserSession(username, password, domain, SID);

				LogToFile("new user session created", LogActionStatus.ACTION_SUCCESS);

				//logon the user
				LogToFile("Modifying process privilages", LogActionStatus.ACTION_SUCCESS);

				bool bPrivilegeModified = Privilege.ModifyProcessPrivilege("SeTcbPrivilege", true);

				m_UserSession.SetLogger(this.oLogger);

				LogToFile("process previlages modified: " + bPrivilegeModified.ToString(), LogActionStatus.ACTION_SUCCESS);


				bRes = m_UserSession.LogOn();

				if (bRes)
				{

					LogToFile("User " + username + " Logged on Successfully. ", LogActionStatus.ACTION_SUCCESS);

					//******************loadprofile now***********************
					string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

					try
					{
						if (m_UserSession.LoadProfile())
						{
							sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
							LogToFile("After LoadProfile : Common Application data path  " + sPath, LogActionStatus.ACTION_SUCCESS);

							if (m_UserSession.Impersonate())
							{
								sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
								LogToFile("After Impersonate : Common Application data path  " + sPath, LogActionStatus.ACTION_SUCCESS);
							}
							else
							{
								LogToFile("Failed to impersonate User Profile ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
								bRes = false;
							}
						}
						else
						{
							LogToFile("ERROR: Failed while trying to load user profile . ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
							bRes = false;
						}
					}
					catch (Exception e1)
					{
						LogToFile("Failed while trying to load user profile . " + e1.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
						bRes = false;
					}
				}
			}
			catch (Exception e)
			{
				LogException("Failed loading user profile", e);
			}
			finally
			{
				if (bRes)
				{
					try
					{
						m_UserSession.UnloadProfile();
					}
					catch (Exception e)
					{
					}
				}
			}

			#endregion

			return bRes;
		}

		private void ServiceStart()
		{
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(string.Empty);;

			LogToFile("server mode detected", LogActionStatus.ACTION_SUCCESS);

			if ( Settings.GetInstance().IsSystemBackup())
			{
				LogToFile("System backup detected. No profile will be impersonated or loaded", LogActionStatus.ACTION_SUCCESS);

				string sTmpPath = Assembly.GetExecutingAssembly().Location;
				sTmpPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath);
				sTmpPath = ZlpPathHelper.Combine(sTmpPath, Settings.GetInstance().MainExecName);
				m_sDalvoniaExePath = sTmpPath;

                string sTmpPath1 = Assembly.GetExecutingAssembly().Location;
                sTmpPath1 = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath1);
                if (sTmpPath1 != null)
                    sTmpPath1 = ZlpPathHelper.Combine(sTmpPath1, Settings.GetInstance().QuavaNixAppName);
                m_sQuavaNixExePath = sTmpPath1;

				LogToFile(string.Format("Running \"{0}\" in System session" , sTmpPath), LogActionStatus.ACTION_SUCCESS);

				this.CheckSystemSessionApp();

				return;
			}

			//ACL the security attribute
            CommonWin32.SECURITY_ATTRIBUTES secAttr;
            IntPtr pSecDesc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CommonWin32.SECURITY_DESCRIPTOR)));
            secAttr.nLength = Marshal.SizeOf(typeof(CommonWin32.SECURITY_ATTRIBUTES));
            secAttr.bInheritHandle = true;
            secAttr.pSecurityDescriptor = pSecDesc;
            try
            {
                CommonWin32.InitializeSecurityDescriptor(pSecDesc, 1);
                CommonWin32.SetSecurityDescriptorDacl(pSecDesc, true, IntPtr.Zero, false);
            }
            catch (DllNotFoundException) { } // no advapi32 under Mono: the descriptor is not used

			string sUsername = "";
			string sPassword = "";
			string sDomain = "";
			string sSID = "";

			LogToFile("Querying user session", LogActionStatus.ACTION_SUCCESS);

			if (UserSession.QueryCredentials(ref sUsername, ref sPassword, ref sDomain, ref sSID , UserSession.CredFileName))
			{
				LogToFile("User session queried successfully", LogActionStatus.ACTION_SUCCESS);

				m_UserSession = new UserSession(sUsername, sPassword, sDomain, sSID);

				LogToFile("new user session created", LogActionStatus.ACTION_SUCCESS);
				
				//logon the user
				LogToFile("Modifying process privilages", LogActionStatus.ACTION_SUCCESS);

				bool bRes = false;
				bRes = Privilege.ModifyProcessPrivilege("SeTcbPrivilege", true);


				LogToFile("process previlages modified: " + bRes.ToString(), LogActionStatus.ACTION_SUCCESS);

				//logon now
				if (bRes == true)
				{
                    m_UserSession.SetLogger(this.oLogger);

					bool bLoggedIn = false;
					int nLogonSessionId = 0;

					bLoggedIn = m_UserSession.LogOn();

					if (bLoggedIn == true)
					{
						LogToFile("User " + sUsername + " Logged on Successfully. ", LogActionStatus.ACTION_SUCCESS);

						//loadprofile now
						string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
						
						try
						{
							if (m_UserSession.LoadProfile() == true)
							{
								sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
								LogToFile("After LoadProfile : Common Application data path  " + sPath, LogActionStatus.ACTION_SUCCESS);

                                if (m_UserSession.Impersonate())
                                {

                                    sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                                    LogToFile("After Impersonate : Common Application data path  " + sPath, LogActionStatus.ACTION_SUCCESS);

                                    #region mapped drives

                                    try
                                    {
                                        LogToFile("Try Connecting Mapped Drives... ", LogActionStatus.ACTION_SUCCESS);
                                        if (!m_UserSession.ConnectAllMappedDrives())
                                        {
                                            LogToFile("Failed to connect mapped drives", LogActionStatus.ACTION_SUCCESS);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogToFile("Exception while connecting mapped drives: " + ex.Message, LogActionStatus.ACTION_SUCCESS);
                                    }

                                    #endregion
                                }
                                else
                                {
                                    LogToFile("Failed to impersonate User Profile ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
                                }

                                #region restart dalvonia

                                string sTmpPath = Assembly.GetExecutingAssembly().Location;
                                sTmpPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath);
                                
                                
                                sTmpPath = ZlpPathHelper.Combine(sTmpPath, Settings.GetInstance().MainExecName);
                                

                                string sCmdLine = sTmpPath;
                                string sArgs = "";
                                string sCmd = "\""+sCmdLine +"\" \""+ sArgs+"\"";

                                LogToFile(string.Format("Now will lunch   <{0}>   ", sCmd), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

                                m_sDalvoniaExePath = sTmpPath;

                                string sTmpPath1 = Assembly.GetExecutingAssembly().Location;
                                sTmpPath1 = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath1);
                                if (sTmpPath1 != null)
                                    sTmpPath1 = ZlpPathHelper.Combine(sTmpPath1, Settings.GetInstance().QuavaNixAppName);
                                m_sQuavaNixExePath = sTmpPath1;

					            if (Environment.OSVersion.Version.Major < 6)
					            {
						            RestartDalvoniaInSession(nLogonSessionId);
					            }
					            else if(IsInstallerStillActive(out nLogonSessionId))
					            {
						            RestartDalvoniaInSession(nLogonSessionId);
					            }
                                else                    
                                {
                                    RunInSessionZERO();
                                }

                                #endregion
                            }
                            else
                            {
                                LogToFile("ERROR: Failed while trying to load user profile . ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
                            }
                        }
                        catch (Exception e1)
                        {
                            LogToFile("Failed while trying to load user profile . " + e1.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
                        }
					}

					if (bLoggedIn == true)
					{
						//after starting the process , delete the logonfail file
						string commonState = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

						string Zoolzlogonfailfile = ZlpPathHelper.Combine(commonState , Dalvonia.Settings.GetInstance().COMPANY_NAME_GENERIC);
						Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile , Settings.GetInstance().PRODUCT_NAME_GENERIC); 
						Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile, "logonfail");

						if (!ZlpIOHelper.FileExists(Zoolzlogonfailfile))
						{
							Zoolzlogonfailfile = ZlpPathHelper.Combine(commonState , "Zenmevio");
							Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile , "Dalvonia");
							Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile, "logonfail");
						}

						if (ZlpIOHelper.FileExists(Zoolzlogonfailfile))
						{
							ZlpIOHelper.DeleteFile(Zoolzlogonfailfile);
						}

					}
					else //failed to login
					{
						LogToFile("Error Logging user on ", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);

						//write failure to a file to indicate to Dalvonia at client side that we failed to logon
						//create logonfail file

						string commonState = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						string Zoolzlogonfailfile = ZlpPathHelper.Combine(commonState , Dalvonia.Settings.GetInstance().COMPANY_NAME_GENERIC);

						Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile , Settings.GetInstance().PRODUCT_NAME_GENERIC); 
						

						if (ZlpIOHelper.DirectoryExists(Zoolzlogonfailfile))
						{
							Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile, "logonfail");
							ZlpFileInfo fInfo = new ZlpFileInfo(Zoolzlogonfailfile);
							fInfo.OpenCreate();
						}
						else
						{
							Zoolzlogonfailfile = ZlpPathHelper.Combine(commonState , "Zenmevio");
							Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile , "Dalvonia");
							if (ZlpIOHelper.DirectoryExists(Zoolzlogonfailfile))
							{
								Zoolzlogonfailfile = ZlpPathHelper.Combine(Zoolzlogonfailfile, "logonfail");
								ZlpFileInfo fInfo = new ZlpFileInfo(Zoolzlogonfailfile);
								fInfo.OpenCreate();
							}

						}

						//restart the process
						string sTmpPath = Assembly.GetExecutingAssembly().Location;
						sTmpPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath);
						sTmpPath = ZlpPathHelper.Combine(sTmpPath, Settings.GetInstance().MainExecName);

						string sCmdLine = sTmpPath;
						string sArgs = "";
						string sCmd = "\""+sCmdLine +"\" \""+ sArgs+"\"";

						LogToFile(string.Format("Now will lunch   <{0}>   ", sCmd), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

						m_sDalvoniaExePath = sTmpPath; 
                        
                        string sTmpPath1 = Assembly.GetExecutingAssembly().Location;
                        sTmpPath1 = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath1);
                        if (sTmpPath1 != null)
                            sTmpPath1 = ZlpPathHelper.Combine(sTmpPath1, Settings.GetInstance().QuavaNixAppName);
                        m_sQuavaNixExePath = sTmpPath1;

						if (Environment.OSVersion.Version.Major < 6) //xp 
						{
							RestartDalvoniaInSession(nLogonSessionId);
						}
						else if(IsInstallerStillActive(out nLogonSessionId))
						{
							RestartDalvoniaInSession(nLogonSessionId);
						}

					}
				}
				else
				{
					LogToFile("Failed to set backup Privilege", LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
				}
			}
			else
			{
				LogToFile("failed to query credentials", LogActionStatus.ACTION_SUCCESS);
			}
		}

		private void MainProc()
		{
		}

		protected override void OnStart(string[] args)
		{
			Xceed.Zip.ReaderWriter.Licenser.LicenseKey = "XCEED-LICENSE-KEY-PLACEHOLDER";

			this._ServiceStartupThread = new Thread(new ThreadStart(this.StartupProc));
			this._ServiceStartupThread.Start();
		}

		private void StartupProc()
		{
            LogToFile("StartupProc -- Begin", LogActionStatus.ACTION_SUCCESS);

			Settings.GetInstance().LoadFeaturesXML();
			Settings.GetInstance().UpdatePaths();

			m_evtTerminateSignal.Reset();

			string sBrandName = Dalvonia.Settings.GetInstance()._brandingVars.IsBranded? Dalvonia.Settings.GetInstance()._brandingVars.ProductName : "Dalvonia";

			LogToEventViewer(string.Format("{0} Service is starting", sBrandName) , EventLogEntryType.Information);

			try
			{
				try
				{
					if (!ZlpIOHelper.DirectoryExists(Settings.GetInstance()._DalvoniaPaths.LogsFolder))
					{
						ZlpIOHelper.CreateDirectory(Settings.GetInstance()._DalvoniaPaths.LogsFolder);
					}
					string tmppath = ZlpPathHelper.Combine(ZlpPathHelper.GetDirectoryPathNameFromFilePath(System.Reflection.Assembly.GetExecutingAssembly().Location), "Logs");
					tmppath = ZlpPathHelper.Combine(tmppath, "ServiceLog.txt");
					LogSettings s = new LogSettings(true, LogActionType.ERROR, tmppath, true, true, true);
					oLogger = new Logger("Service", s);
				}
				catch (Exception exx)
				{
				}

                LogToFile("Starting receiver thread", LogActionStatus.ACTION_SUCCESS);

                m_threadMessageReceiver = new Thread(new ParameterizedThreadStart(MessageReceiverThread));
                m_threadMessageReceiver.Start(new MyCallBack(OnExecuteRequest));

                _eventCheckSession += OnCheckSession;

                LogToFile("Checking if server mode", LogActionStatus.ACTION_SUCCESS);

                if (IsServer(true))
                {
                    if (this._ServiceStartThread != null && this._ServiceStartThread.IsAlive)
                    {
                        LogToFile("Service already started", LogActionStatus.ACTION_SUCCESS);
                        return;
                    }

                    TimerCallback timerDelegate = new TimerCallback(CheckUserElapsed);
                    this._checkInstallerTimer = new Timer(timerDelegate, null, PritaFen._userCheckTime, PritaFen._userCheckTime);
                    
                    this._ServiceStartThread = new Thread(new ThreadStart(this.ServiceStart));
                    this._ServiceStartThread.SetApartmentState(ApartmentState.STA);

                    this._ServiceStartThread.Start();
                }

				if (Settings.GetInstance().IsRestful())
				{
					if (!IsServer())
					{
						string sTmpPath = Assembly.GetExecutingAssembly().Location;
						sTmpPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath);
						sTmpPath = ZlpPathHelper.Combine(sTmpPath, Settings.GetInstance().MainExecName);
						m_sDalvoniaExePath = sTmpPath;

                        string sTmpPath1 = Assembly.GetExecutingAssembly().Location;
                        sTmpPath1 = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sTmpPath1);
                        if (sTmpPath1 != null)
                            sTmpPath1 = ZlpPathHelper.Combine(sTmpPath1, Settings.GetInstance().QuavaNixAppName);
                        m_sQuavaNixExePath = sTmpPath1;
					}
					//we just want to start the service
					this._commClient = new CommClient.CommClient();
					this._commClient.SetLogger(oLogger);
					this._commClient.CheckRunClientEvent += new CommClient.CommClient.CheckRunClient(_commClient_CheckRunClientEvent);
					if (this._commClient.RunService() == false)
					{
						this._commClient = null;
					}
				}

				string sBrandName1 = Dalvonia.Settings.GetInstance()._brandingVars.IsBranded? Dalvonia.Settings.GetInstance()._brandingVars.ProductName : "Dalvonia";

				LogToEventViewer(string.Format("{0} Service started" , sBrandName1) , EventLogEntryType.Information);

				LogToFile("Exit--OnStart", LogActionStatus.ACTION_SUCCESS);
			}
			catch (Exception e)
			{
				LogToEventViewer(e.Message + "\n" + e.StackTrace, EventLogEntryType.Error);
			}
		}

		void _commClient_CheckRunClientEvent(ClientEventArgs e)
		{
			switch (e.Client)
			{
				case ClientEventArgs.ClientType.CLI:
					{
						if (GetDalvoniaProcess() != null)
						{
							e.Success = true;
							return;
						}
						else
						{
							int nRetryCounter = 0;
							do
							{
								CheckUserElapsed(null);
								if (GetDalvoniaProcess() != null)
								{
									e.Success = true;
									return;
								}
							} while (nRetryCounter++ < 5);

							e.Success = (GetDalvoniaProcess() != null);
						}
						break;
					}
			}
		}

		string GetRestorePorcessName()
		{
			string name = RESTOREPROCESSNAME;
			if (Dalvonia.Settings.GetInstance()._brandingVars.IsBranded)
			{
				name = Dalvonia.Settings.GetInstance()._brandingVars.RestoreExeName;
				int nIndex = name.LastIndexOf(".exe");
				if (nIndex != -1)
				{
					name = name.Remove(nIndex, name.Length - nIndex);
				}                
            }
			return name;
		}

		string GetDalvoniaProcessName()
		{
			string processName = PROCESSNAME;
			if (Dalvonia.Settings.GetInstance()._brandingVars.IsBranded)
			{
				processName = Dalvonia.Settings.GetInstance()._brandingVars.ProductExeName;
				int nIndex = processName.LastIndexOf(".exe");
				if (nIndex != -1)
				{
					processName = processName.Remove(nIndex, processName.Length - nIndex);
				}
			}
			return processName;
		}

        Process GetDalvoniaProcess(string processName = "")
        {
            LogToFile(string.Format("[GETPROC-TRACK] GetDalvoniaProcess START - RequestedName:{0}", 
                string.IsNullOrEmpty(processName) ? "(default)" : processName), 
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            
            string DalvoniaProcess = PROCESSNAME;
            if (!string.IsNullOrEmpty(processName))
            {
                DalvoniaProcess = processName;
            }
            else if (Dalvonia.Settings.GetInstance()._brandingVars.IsBranded)
            {
                DalvoniaProcess = Dalvonia.Settings.GetInstance()._brandingVars.ProductExeName;
                int nIndex = DalvoniaProcess.LastIndexOf(".exe");
                if (nIndex != -1)
                {
                    DalvoniaProcess = DalvoniaProcess.Remove(nIndex, DalvoniaProcess.Length - nIndex);
                }                
            }
            LogToFile("Looking for precess: " + DalvoniaProcess, LogActionStatus.ACTION_SUCCESS);
            
            LogToFile(string.Format("[GETPROC-TRACK] Searching for process name: {0}", DalvoniaProcess), 
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            
            Process[] processes = Process.GetProcesses();
            LogToFile(string.Format("[GETPROC-TRACK] Total processes on system: {0}", processes.Length), 
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            
            int matchCount = 0;
            foreach (Process proc in processes)
            {
                if (ProgramName(proc) == DalvoniaProcess)
                {
                    matchCount++;
                    LogToFile("Process found: " + proc.ProcessName, LogActionStatus.ACTION_SUCCESS);
                    LogToFile(string.Format("[GETPROC-TRACK] FOUND - PID:{0}, SessionId:{1}, ProcessName:{2}, StartTime:{3}",
                        proc.Id, proc.SessionId, proc.ProcessName, TryGetProcessStartTime(proc)), 
                        LogActionStatus.ACTION_FAILED, LogActionType.INFO);
					return proc;
                }
            }

            LogToFile("Could not find process: " + DalvoniaProcess, LogActionStatus.ACTION_SUCCESS);
            LogToFile(string.Format("[GETPROC-TRACK] NOT FOUND - Searched for:{0}, MatchCount:{1}", 
                DalvoniaProcess, matchCount), 
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            return null;
        }
        
        /// <summary>
        /// The process name; under Mono a program runs as "mono Name.exe ...", so its process name is
        /// the runtime's and the program's own name is the first .exe on the runtime's command line.
        /// One started by its full path from another folder is another installation's, not this
        /// service's. A process that has ended meanwhile has no name.
        /// </summary>
        private static string ProgramName(Process proc)
        {
            try
            {
                string[] cmdLine = File.Exists("/proc/" + proc.Id + "/cmdline") ? File.ReadAllText("/proc/" + proc.Id + "/cmdline").Split('\0') : new string[0];
                string exe = cmdLine.Length > 0 && Path.GetFileName(cmdLine[0]).StartsWith("mono") ? cmdLine.FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) : null;
                if (exe == null)
                    return proc.ProcessName;
                if (Path.IsPathRooted(exe) && Path.GetDirectoryName(exe) != Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                    return null;
                return Path.GetFileNameWithoutExtension(exe);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string TryGetProcessStartTime(Process proc)
        {
            try
            {
                return proc.StartTime.ToString("HH:mm:ss.fff");
            }
            catch
            {
                return "N/A";
            }
        }

		private void CheckUserElapsedEx(object stateInfo)
		{
			_currentAction = Actions.CheckUsersElapsed;
		}

		private void CheckUserElapsed(object stateInfo)
		{
			LogToFile("#########Check User Elapsed######################", LogActionStatus.ACTION_SUCCESS);

            // DIAGNOSTIC v2.79 - Track callback execution
            LogToFile(string.Format("[TIMER-TRACK] CheckUserElapsed START - Time:{0}, ThreadID:{1}", 
                DateTime.Now.ToString("HH:mm:ss.fff"), Thread.CurrentThread.ManagedThreadId), 
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			if (identity!=null)
			{ 
				LogToFile("1-I am: " + identity.Name, LogActionStatus.ACTION_SUCCESS);
			}

			try { CommonWin32.RevertToSelf(); } catch (DllNotFoundException) { } // no advapi32 under Mono: nothing to revert

			WindowsIdentity identity1 = System.Security.Principal.WindowsIdentity.GetCurrent();
			if (identity1!=null)
			{ 
				LogToFile("2-I am: " + identity1.Name, LogActionStatus.ACTION_SUCCESS);
			}

			Process proc = GetDalvoniaProcess();
			
			// DIAGNOSTIC v2.79 - Log process check result
            LogToFile(string.Format("[TIMER-TRACK] GetDalvoniaProcess result - Found:{0}, PID:{1}, SessionId:{2}", 
				proc != null, proc != null ? proc.Id.ToString() : "N/A", proc != null ? proc.SessionId.ToString() : "N/A"),
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			//check if we are in server mode
			if (Settings.GetInstance().IsServerMode() && Settings.GetInstance().IsSystemBackup())
			{
				this.CheckSystemSessionApp();
				return;
			}

			int sessionId = -1 ;

			bool bInstallerActive = IsInstallerStillActive(out sessionId);

			// DIAGNOSTIC v2.79 - Log installer check result
            LogToFile(string.Format("[TIMER-TRACK] IsInstallerStillActive result - Active:{0}, SessionId:{1}", 
				bInstallerActive, sessionId),
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			if (bInstallerActive == true)
			{
				string exitConfigPath = Settings.GetExitConfigPath();
				
				// DIAGNOSTIC v2.79 - Log session comparison
                LogToFile(string.Format("[TIMER-TRACK] Session comparison - ProcNull:{0}, ProcSessionId:{1}, InstallerSessionId:{2}, NeedsLaunch:{3}", 
					proc == null, proc != null ? proc.SessionId.ToString() : "N/A", sessionId, 
					(proc == null || proc.SessionId != sessionId)),
                    LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				
				if (proc == null || proc.SessionId != sessionId)
				{
					LogToFile("Dalvonia is not running or is running in a different session than the installer, terminating and starting in the user session", LogActionStatus.ACTION_SUCCESS);
					
					//if the exit config file is present, do no restart Dalvonia, since it may have been closed by the user.
					try
					{
						//kill this process
						if (proc != null)
						{
							LogToFile("Killing Dalvonia as it is running in different session ...", LogActionStatus.ACTION_SUCCESS);
							ShutdownDalvonia();
							LogToFile("Dalvonia Killed. REVERT TO SELF. then run Dalvonia in session " + sessionId, LogActionStatus.ACTION_SUCCESS);
						}
						else
						{
							LogToFile("Dalvonia is not running", LogActionStatus.ACTION_SUCCESS);
							//check exit file
							if (ZlpIOHelper.FileExists(exitConfigPath))
							{
								LogToFile("User manual exit detected, will not run Dalvonia", LogActionStatus.ACTION_SUCCESS);
								return;
							}
						}
						
						try { CommonWin32.RevertToSelf(); } catch (DllNotFoundException) { } // no advapi32 under Mono: nothing to revert
						
						m_process = new UserProcess.ProcessStarter(m_sDalvoniaExePath, m_sDalvoniaExePath, "-DelayServer");

                        m_process.SetLogger(oLogger);

						LogToFile("Launching Process Manager with path: " + m_sDalvoniaExePath + " With arguments: " + "-DelayServer", LogActionStatus.ACTION_SUCCESS);
						bool bRes = m_process.RunWithTokenInSessionEx(sessionId);
						LogToFile("Process Manager Launched: " + bRes.ToString(), LogActionStatus.ACTION_SUCCESS);
						Thread.Sleep(15000);
						
						LogToFile("Checking if App was launched", LogActionStatus.ACTION_SUCCESS);
						if (GetDalvoniaProcess() == null)
						{
							LogToFile("Could not find process, launching again with retries", LogActionStatus.ACTION_SUCCESS);
							bRes = LaunchInSessionIdWithRetries(sessionId);
							LogToFile("LaunchInSessionIdWithRetries - Success: " + bRes.ToString(), LogActionStatus.ACTION_SUCCESS);
						}
						else
						{
							LogToFile("App launched successfully", LogActionStatus.ACTION_SUCCESS);
						}
					}
					catch (Exception e)
					{
					   LogException("Failed to Restart Dalvonia . Reason : " , e);
					}
				}
			}
			else
			{
				// DIAGNOSTIC v2.79 - Installer not active, check fallback behavior
				if (proc == null)
				{
					LogToFile("[TIMER-TRACK] No installer session AND proc is null - checking fallback to Session 0", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
					LogToFile("No Dalvonia session was found, checking if the user has manually exited the process", LogActionStatus.ACTION_SUCCESS);
					//check if the user exited the application
					string exitConfigPath = Settings.GetExitConfigPath();
					LogToFile("Checking if Exit marker exists: " + exitConfigPath, LogActionStatus.ACTION_SUCCESS);
					bool exitMarkerExists = ZlpIOHelper.FileExists(exitConfigPath);
					
					// DIAGNOSTIC v2.79 - Log exit marker check
					LogToFile(string.Format("[TIMER-TRACK] Exit marker check - Path:{0}, Exists:{1}", exitConfigPath, exitMarkerExists),
                        LogActionStatus.ACTION_FAILED, LogActionType.INFO);
					
					if (!exitMarkerExists)
					{
						try
						{
							LogToFile("[TIMER-TRACK] LAUNCHING in Session 0 - no exit marker found", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
							LogToFile("Could not find exit marker, starting Dalvonia in System session", LogActionStatus.ACTION_SUCCESS);
							RunInSessionZERO();
							LogToFile("Dalvonia started successfully", LogActionStatus.ACTION_SUCCESS);
							LogToFile("[TIMER-TRACK] RunInSessionZERO completed", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
						}
						catch (Exception e)
						{
							LogException("Failed starting Dalvonia in session 0", e);
							LogToFile(string.Format("[TIMER-TRACK] EXCEPTION in RunInSessionZERO: {0}", e.Message),
                                LogActionStatus.ACTION_FAILED, LogActionType.EXCEPTION);
						}
					}
					else
					{
						LogToFile("[TIMER-TRACK] SKIPPING launch - Exit marker exists (user manually exited)", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
						LogToFile("User manually exited the application, will not run process automatically", LogActionStatus.ACTION_SUCCESS);
					}
				}
				else
				{
					LogToFile(string.Format("[TIMER-TRACK] NO ACTION NEEDED - Installer not active but process running (PID:{0})", proc.Id),
                        LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				}
			}
            
            LogToFile(string.Format("[TIMER-TRACK] CheckUserElapsed END - Time:{0}", DateTime.Now.ToString("HH:mm:ss.fff")),
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
		}

		private int RunAppNoImpersonation(string sApp, string Args = "")
		{
			bool bRes = false;
            int nRetry = 0;

			LogToFile("Launching in System session", LogActionStatus.ACTION_SUCCESS);

			string sAppToLaunch = m_sDalvoniaExePath;

			if (!string.IsNullOrEmpty(sApp))
			{
				sAppToLaunch = sApp;
			}

			LogToFile("Args= " + Args, LogActionStatus.ACTION_SUCCESS);
			LogToFile("sApp= " + sApp, LogActionStatus.ACTION_SUCCESS);

			if (string.IsNullOrEmpty(Args))
			{

				LogToFile("Launching: " + sAppToLaunch + " -DelayServer", LogActionStatus.ACTION_SUCCESS);

				m_process = null;

				m_process = new UserProcess.ProcessStarter(sAppToLaunch, sAppToLaunch, "-DelayServer");

                m_process.SetLogger(oLogger);
			}
			else
			{

				LogToFile("Launching: " + sAppToLaunch + " " + Args, LogActionStatus.ACTION_SUCCESS);

				m_process = null;

				m_process = new UserProcess.ProcessStarter(sAppToLaunch, sAppToLaunch, Args);
				m_process.SetLogger(oLogger);
			}

            bRes = false;
            nRetry = 0;

            do
            {
                try
                {
                    LogToFile("Running Application as System", LogActionStatus.ACTION_SUCCESS);
                    bRes = m_process.RunSystem();
                }
                catch (Exception e)
                {
                    LogException("Failed running application in System session", e);
                    bRes = false;
                }
            } while (nRetry++ < 5 && !bRes);

			if (!bRes)
			{
				return -1;
			}
			else
			{
				return 0;
			}

		}

        private int RunInSessionZERO(string sApp="" , string Args="")
        {
			LogToFile("Launching in System session", LogActionStatus.ACTION_SUCCESS);
            
            bool bRes = false;
            int nRetry = 0;

			string sAppToLaunch = m_sDalvoniaExePath;

			if (!string.IsNullOrEmpty(sApp))
			{
				sAppToLaunch = sApp;
			}

			LogToFile("Args= " + Args, LogActionStatus.ACTION_SUCCESS);
			LogToFile("sApp= " + sApp, LogActionStatus.ACTION_SUCCESS);

			if (string.IsNullOrEmpty(Args))
			{
                
				LogToFile("Launching: " + sAppToLaunch + " -DelayServer", LogActionStatus.ACTION_SUCCESS);

				m_process = null;

				m_process = new UserProcess.ProcessStarter(sAppToLaunch, sAppToLaunch, "-DelayServer");
				m_process.SetLogger(oLogger);
			}
			else
			{

				LogToFile("Launching: " + sAppToLaunch + " " + Args, LogActionStatus.ACTION_SUCCESS);

				m_process = null;
				
				m_process = new UserProcess.ProcessStarter(sAppToLaunch, sAppToLaunch, Args);
				m_process.SetLogger(oLogger);
			}

            bRes = false;
            nRetry = 0;

            do
            {
                try
                {
                    LogToFile("Tunning Application as Installer (SYSTEM)", LogActionStatus.ACTION_SUCCESS);
                    bRes = m_process.RunInstaller(SystemName: true);
                }
                catch (Exception e)
                {
                    LogException("Failed running application with user token", e);
                    bRes = false;
                }

                if (!bRes)
                {
                    try
                    {
                        LogToFile("Tunning Application as Installer (IMPERSONATE)", LogActionStatus.ACTION_SUCCESS);
                        bRes = m_process.RunInstaller(SystemName: false);
                    }
                    catch (Exception e)
                    {
                        LogException("Failed running application with user token", e);
                        bRes = false;
                    }
                }
            } while (nRetry++ < 5 && !bRes);


            if (!bRes)
            {
                LogToFile(string.Format("Failed running Dalvonia"), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            }

			if (!bRes)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		protected override void OnStop()
		{
			string sBrandName = Dalvonia.Settings.GetInstance()._brandingVars.IsBranded? Dalvonia.Settings.GetInstance()._brandingVars.ProductName : "Dalvonia";

			LogToEventViewer(string.Format("Stopping {0} service", sBrandName) , EventLogEntryType.Information);

			if(m_evtTerminateSignal != null)
			{
				LogToFile("Aborting message receiver thread", LogActionStatus.ACTION_SUCCESS);
				m_evtTerminateSignal.Set();
				if (m_threadMessageReceiver != null && m_threadMessageReceiver.IsAlive)
				{
					m_threadMessageReceiver.Join();
				}

			}

			if (Settings.GetInstance().IsSystemBackup())
			{
				//shutdown dalvonia
				try
				{
					LogToFile("Shutting down dalvonia", LogActionStatus.ACTION_SUCCESS);
					ShutdownDalvonia();
				}
				catch (Exception e)
				{
					LogToFile("Exception While closing Dalvonia: " + e.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
				}
				try
				{
					if (_ServiceStartThread != null && _ServiceStartThread.IsAlive == true)
					{
						LogToFile("Aborting start thread as its still running", LogActionStatus.ACTION_SUCCESS);
						_ServiceStartThread.Abort();
						_ServiceStartThread.Join();
					}

					if (_ServiceStartupThread != null && _ServiceStartupThread.IsAlive == true)
					{
                        _ServiceStartupThread.Abort();
                        _ServiceStartupThread.Join();
					}
				}
				catch (Exception e)
				{
					LogToFile("Exception while Aborting start Thread: " + e.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
				}
			}
			else
			{
				if (m_UserSession != null)
				{
					//shutdown dalvonia
					try
					{
						LogToFile("Shutting down dalvonia", LogActionStatus.ACTION_SUCCESS);
						ShutdownDalvonia();
					}
					catch (Exception e)
					{
						LogToFile("Exception While closing Dalvonia: " + e.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
					}
					try
					{
						if (_ServiceStartThread != null && _ServiceStartThread.IsAlive == true)
						{
							LogToFile("Aborting start thread as its still running", LogActionStatus.ACTION_SUCCESS);
							_ServiceStartThread.Abort();
							_ServiceStartThread.Join();
						}

						if (_ServiceStartupThread != null && _ServiceStartupThread.IsAlive == true)
						{
                            _ServiceStartupThread.Abort();
                            _ServiceStartupThread.Join();
						}
					}
					catch (Exception e)
					{
						LogToFile("Exception while Aborting start Thread: " + e.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
					}

					m_UserSession.UnloadProfile();

				}
			}

			string sBrandName1 = Dalvonia.Settings.GetInstance()._brandingVars.IsBranded? Dalvonia.Settings.GetInstance()._brandingVars.ProductName : "Dalvonia";

			LogToEventViewer(string.Format("{0} service stopped" , sBrandName1), EventLogEntryType.Information);

			base.OnStop();
		}



		public static void SetKernelObjectDACL(string objectName)
		{
			IntPtr pWorldSid = IntPtr.Zero;
			CommonWin32.SECURITY_INFORMATION securityInfo =
				CommonWin32.SECURITY_INFORMATION.Dacl;

			SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
			worldSid.Translate(typeof(NTAccount));

			//convert to pointer 
			CommonWin32.ConvertStringSidToSid("S-1-1-0", ref pWorldSid);
			
			CommonWin32.SetNamedSecurityInfoW(objectName, CommonWin32.SE_OBJECT_TYPE.SE_KERNEL_OBJECT, securityInfo, pWorldSid, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
		}

        protected void RunWithUser(string executable, string args, 
            string domain, string username, string pass)
        {
		}

		private void GetInstallerUsernameAndDomain(out string username, out string domain , out string SID)
		{
			if (m_UserSession == null)
			{
				LogToFile("User session is null", LogActionStatus.ACTION_SUCCESS);
				username = string.Empty;
				domain = string.Empty;
				SID = string.Empty;
				return;
			}

			if(string.IsNullOrEmpty(m_UserSession.m_sUser))
			{
				LogToFile("session username is empty", LogActionStatus.ACTION_SUCCESS);
				username = string.Empty;
				domain = string.Empty;
				SID = String.Empty;
				return;
			}

			string sUsername = m_UserSession.m_sUser;
			string sDomain = m_UserSession.m_sDomain;
			SID = m_UserSession.m_sSID;

			if (string.IsNullOrEmpty(sDomain))
			{
				if (sUsername.Contains("@"))
				{
					string[] accountParts = sUsername.Split('@');
					string sUserPart = accountParts[0];
					sDomain = accountParts[1];

					if (string.IsNullOrEmpty(sUserPart))
					{
						sUsername = m_UserSession.m_sUser;
						sDomain = string.Empty;
					}
					else
					{
						sUsername = sUserPart;
					}
					if (sDomain.Contains("."))
					{
						sDomain = sDomain.Remove(sDomain.IndexOf('.'));
					}
				}
				else if (sUsername.Contains(@"\"))
				{
					string[] accountParts = sUsername.Split('\\');
					sDomain = accountParts[0];
					string sUserPart = accountParts[1];

					if (string.IsNullOrEmpty(sUserPart))
					{
						sUsername = m_UserSession.m_sUser;
						sDomain = string.Empty;
					}
					else
					{
						sUsername = sUserPart;
					}
					if (sDomain.Contains("."))
					{
						sDomain = sDomain.Remove(sDomain.IndexOf('.'));
					}
				}
			}
			else
			{
				if (sDomain.Contains("."))
				{
					sDomain = sDomain.Remove(sDomain.IndexOf('.'));
				}
			}
			LogToFile("Installer username: " + sUsername, LogActionStatus.ACTION_SUCCESS);
			LogToFile("Installer Domain: " + sDomain, LogActionStatus.ACTION_SUCCESS);

			username = sUsername;
			domain = sDomain;
		}

		private bool IsInstallerStillActive(out int sessionId)
		{
			LogToFile("Checking if installer is still active", LogActionStatus.ACTION_SUCCESS);

			string sUser = string.Empty;
			string sDomain = string.Empty;
			string sSID = string.Empty;
			GetInstallerUsernameAndDomain(out sUser, out sDomain , out sSID);

			LogToFile("Installer name: " + sUser, LogActionStatus.ACTION_SUCCESS);
			LogToFile("Installer domain: " + sDomain, LogActionStatus.ACTION_SUCCESS);
			LogToFile("Installer SID: " + sSID, LogActionStatus.ACTION_SUCCESS);

			if (string.IsNullOrEmpty(sUser))
			{
				LogToFile("Failed to get installer username from file", LogActionStatus.ACTION_SUCCESS);
				sessionId = 0;
				return false; //well we failed to get the username
			}

			return UserProcess.ProcessStarter.IsUserStillActiveEx(sUser, sDomain , sSID , out sessionId);
		}

		private int KillProcess(System.Diagnostics.Process p , bool bWait = false)
		{
			p.Kill();
			if (bWait)
			{
				p.WaitForExit();
			}

			return 0;
		}

		private void ShutdownDalvonia()
		{
			LogToFile("################# ShutdownDalvonia ######################", LogActionStatus.ACTION_SUCCESS);
			int nRes = -1;

			#region main app
			try
			{
				if (Settings.GetInstance().IsSystemBackup())
				{
					nRes = RunAppNoImpersonation(m_sDalvoniaExePath, "-ShutdownSrv");
				}
				else
				{
					nRes = RunInSessionZERO(m_sDalvoniaExePath, "-ShutdownSrv");
				}
				LogToFile("Dalvonia Shut down sent, with error: " + nRes.ToString(), LogActionStatus.ACTION_SUCCESS);

				if (nRes == 0)
				{
					int nIter = 0;
					while (GetDalvoniaProcess() != null)
					{
						LogToFile("Dalvonia is still running", LogActionStatus.ACTION_SUCCESS);
						nIter++;

						if (nIter >= 30)
						{
							LogToFile("Dalvonia is still running, killing it", LogActionStatus.ACTION_SUCCESS);
							KillProcess(GetDalvoniaProcess(), true);
						}
						Thread.Sleep(500);
					}
				}
				else
				{
					int nIter = 0;
					do
					{
						KillProcess(GetDalvoniaProcess(), true);

						if (GetDalvoniaProcess() == null)
							break;
					} while (nIter++ < 30);
				}
			}
			catch (Exception e)
			{
			}
			#endregion

			#region restore app

			try
			{
				if (GetDalvoniaProcess(GetRestorePorcessName()) != null)
				{
					if (Settings.GetInstance().IsSystemBackup())
					{
						nRes = RunAppNoImpersonation(m_sQuavaNixExePath, "-ShutdownSrv");
					}
					else
					{
						nRes = RunInSessionZERO(m_sQuavaNixExePath, "-ShutdownSrv");
					}

					LogToFile("QuavaNix Shut down sent, with error: " + nRes.ToString(), LogActionStatus.ACTION_SUCCESS);

					if (nRes == 0)
					{
						int nIter = 0;
						while (GetDalvoniaProcess(GetRestorePorcessName()) != null)
						{
							LogToFile("QuavaNix is still running", LogActionStatus.ACTION_SUCCESS);
							nIter++;

							if (nIter >= 30)
							{
								LogToFile("QuavaNix is still running, killing it", LogActionStatus.ACTION_SUCCESS);
                                KillProcess(GetDalvoniaProcess(GetRestorePorcessName()), true);
							}
							Thread.Sleep(500);
						}
					}
					else
					{
						int nIter = 0;
						do
						{
							KillProcess(GetDalvoniaProcess(GetRestorePorcessName()), true);

							if (GetDalvoniaProcess(GetRestorePorcessName()) == null)
								break;
						} while (nIter++ < 30);
					}
				}
			}
			catch (Exception e)
			{
			}
			#endregion
		}

		public bool RestartDalvoniaInSession(int sessionID)
		{
			LogToFile("running app in session ID: " + sessionID, LogActionStatus.ACTION_SUCCESS);

			Process procDalvonia = GetDalvoniaProcess();

			if (procDalvonia != null)
			{
				LogToFile("ZApp process found running on session ID: " + procDalvonia.SessionId, LogActionStatus.ACTION_SUCCESS);
				if (sessionID != procDalvonia.SessionId)
				{
					LogToFile("Killing Dalvonia as it is running in different session ...", LogActionStatus.ACTION_SUCCESS);
					
					try
					{
						ShutdownDalvonia();
						LogToFile("Dalvonia Killed. REVERT TO SELF. then run Dalvonia in session " + sessionID, LogActionStatus.ACTION_SUCCESS);
						try { CommonWin32.RevertToSelf(); } catch (DllNotFoundException) { } // no advapi32 under Mono: nothing to revert

						m_process = new UserProcess.ProcessStarter(m_sDalvoniaExePath, m_sDalvoniaExePath, "-DelayServer");
						m_process.SetLogger(oLogger);

						bool bRes = m_process.RunWithTokenInSessionEx(sessionID);

						if (GetDalvoniaProcess() == null)
						{
							bRes = LaunchInSessionIdWithRetries(sessionID);
						}

						if (!bRes)
						{
							LogToFile(string.Format("Failed to run dalvonia."), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
							return false;
						}

						LogToFile("Process executed successfully", LogActionStatus.ACTION_SUCCESS);
						LogToFile(Environment.StackTrace, LogActionStatus.ACTION_SUCCESS);
					}
					catch (Exception e)
					{
					    LogToFile("Failed to Kill Dalvonia . Reason : " + e.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
					}
				}
			}
			else
			{
				LogToFile("No Dalvonia process is running on system", LogActionStatus.ACTION_SUCCESS);
				LogToFile("REVERT TO SELF. then run Dalvonia in session " + sessionID, LogActionStatus.ACTION_SUCCESS);

				try { CommonWin32.RevertToSelf(); } catch (DllNotFoundException) { } // no advapi32 under Mono: nothing to revert

				//start Dalvonia in target session
				m_process = new UserProcess.ProcessStarter(m_sDalvoniaExePath, m_sDalvoniaExePath, "-DelayServer");

                m_process.SetLogger(oLogger);

				bool bRes = m_process.RunWithTokenInSessionEx(sessionID);
				if ( bRes == false)
				{
					LogToFile(string.Format("Failed to run dalvonia In Session."), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
					return false;
				}

				LogToFile("Process executed successfully", LogActionStatus.ACTION_SUCCESS);
				LogToFile(Environment.StackTrace, LogActionStatus.ACTION_SUCCESS);
			}

			return true;
		}

		private bool LaunchInSessionIdWithRetries(int nSessionId)
		{
			LogToFile("LaunchInSessionIdWithRetries - BEGIN", LogActionStatus.ACTION_SUCCESS);
			//run dalvonia in session
			int nOuterFailures = 0;
			int ncounter = 0;

			int nLastError = 0;
			bool bRes = false;

            while (GetDalvoniaProcess() == null)
            {
                LogToFile("App process not found",LogActionStatus.ACTION_SUCCESS);
                
                Thread.Sleep(500);

                ncounter = ncounter + 1;

                if (ncounter >= 10)
                {
                    LogToFile("Dalvonia did not launch, relaunching", LogActionStatus.ACTION_SUCCESS);

					m_process = new UserProcess.ProcessStarter(m_sDalvoniaExePath, m_sDalvoniaExePath, IsServer() ? "-DelayServer" : "");
					
                    m_process.SetLogger(oLogger);

					bRes = m_process.RunWithTokenInSessionEx(nSessionId);

                    Thread.Sleep(10000);
                    if (GetDalvoniaProcess() != null)
                    {
                        LogToFile("Dalvonia Launched successfully", LogActionStatus.ACTION_SUCCESS);
                        bRes = true;
                        break;
                    }
                    else
                    {
                        nOuterFailures = nOuterFailures + 1;
                        if (nOuterFailures > 10)
                        {
                            LogToFile("Failed to run Dalvonia after 10 retries", LogActionStatus.ACTION_SUCCESS);
                            break;
                        }
                    }
                }
            }
            if (nOuterFailures <= 10)
            {
                bRes = true;
            }

            if (!bRes)
            {
                LogToFile(string.Format("Failed to run dalvonia .Win Error Code <{0}>   ", nLastError), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            }
            
            LogToFile("LaunchInSessionIdWithRetries - END. RESULT: " + bRes.ToString(), LogActionStatus.ACTION_SUCCESS);

            return bRes;
        }

        private void CheckSystemSessionApp()
        {
            Process procDalvonia = GetDalvoniaProcess();
            
            if (procDalvonia == null)
            {
                RunAppNoImpersonation(m_sDalvoniaExePath);
                return;
            }

            LogToFile("Process found running in session: " + procDalvonia.SessionId, LogActionStatus.ACTION_SUCCESS);

            if (procDalvonia.SessionId != Process.GetCurrentProcess().SessionId)
            {
                ShutdownDalvonia();
                RunAppNoImpersonation(m_sDalvoniaExePath);
            }
        }

        private void OnCheckSession(int nSessionId, bool bIsLoggIn)
        {
			lock(_sessionCheckLock)
			{
				if(Settings.GetInstance().IsSystemBackup())
				{
					this.CheckSystemSessionApp();
					return;
				}

				if(bIsLoggIn == true)
				{
					try
					{
						//if ZApp is already running, we need to determine on which session
						string sSessionUser = string.Empty ;
						string sSessionDomain = string.Empty;

						IntPtr pTmp = IntPtr.Zero;
						uint dwRetVal = 0;
						if (
							CommonWin32.WTSQuerySessionInformation(
								IntPtr.Zero,
								nSessionId,
								CommonWin32.WTS_INFO_CLASS.WTSUserName,
								out pTmp,
								out dwRetVal
								) &&
							pTmp != IntPtr.Zero
							)
						{
							sSessionUser = Marshal.PtrToStringAnsi(pTmp);
							LogToFile("Session username: " + sSessionUser, LogActionStatus.ACTION_SUCCESS);
							CommonWin32.WTSFreeMemory(pTmp);

							IntPtr pTmp1 = IntPtr.Zero;
							if (
								CommonWin32.WTSQuerySessionInformation(
									IntPtr.Zero,
									nSessionId,
									CommonWin32.WTS_INFO_CLASS.WTSDomainName,
									out pTmp1,
									out dwRetVal
									) &&
								pTmp1 != IntPtr.Zero
								)
							{
								sSessionDomain = Marshal.PtrToStringAnsi(pTmp1);
								LogToFile("Session Domain: " + sSessionDomain, LogActionStatus.ACTION_SUCCESS);
								CommonWin32.WTSFreeMemory(pTmp1);
							}
							else
							{
								LogToFile("Failed to query domain name, Reason: " + Marshal.GetLastWin32Error(), LogActionStatus.ACTION_SUCCESS);
							}

							string sUsername = string.Empty;
							string sDomain = string.Empty;
							string SID = string.Empty;
							GetInstallerUsernameAndDomain(out sUsername, out sDomain , out SID);

							if(string.IsNullOrEmpty(sSessionUser) || string.IsNullOrEmpty(sUsername))
							{
								;
							}
							else
							{
                                string sCombo = sSessionUser;
                                if (!string.IsNullOrEmpty(sSessionDomain))
                                {
                                    sCombo += "@" + sSessionDomain;
                                }

								string sloggedSid = "";
								try
								{
                                    sloggedSid = WindowsAccountManager.GetAccountSid(sCombo);
								}
								catch (Exception e)
								{
									LogException("Failed getting session SID: ", e);
								}

                                LogToFile("logged in SID: " + sloggedSid, LogActionStatus.ACTION_SUCCESS);
                                LogToFile("Installer SID: " + SID, LogActionStatus.ACTION_SUCCESS);

                                bool bIsInstaller = false;

                                if (!string.IsNullOrEmpty(sloggedSid) && !string.IsNullOrEmpty(SID) && string.Compare(sloggedSid, SID, StringComparison.Ordinal) == 0)
                                {
                                    LogToFile("Logged in session is installer (SID match)", LogActionStatus.ACTION_SUCCESS);
                                    bIsInstaller = true;
                                }
                                else if (string.Compare(sSessionUser, sUsername, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    if (string.IsNullOrEmpty(sSessionDomain) || string.IsNullOrEmpty(sDomain) || (string.Compare(sSessionDomain, sDomain, true) == 0))
                                    {
                                        LogToFile("Logged in session is installer (username/domain match)", LogActionStatus.ACTION_SUCCESS);
                                        bIsInstaller = true;
                                    }
                                }
								
								if (bIsInstaller == true)
								{
                                    LogToFile(string.Format("User : {0} Logged {1} session ID : {2}", sSessionUser, (bIsLoggIn ? "On in " : "Off from "), nSessionId), LogActionStatus.ACTION_SUCCESS);

                                    Process procDalvonia = GetDalvoniaProcess();

                                    if (procDalvonia != null)
                                    {
                                        LogToFile("Dalvonia is running in session ID " + procDalvonia.SessionId, LogActionStatus.ACTION_SUCCESS);
                                        LogToFile("Is Interactive: " + Environment.UserInteractive, LogActionStatus.ACTION_SUCCESS);

                                        LogToFile("Killing Dalvonia as it is running in different session ...", LogActionStatus.ACTION_SUCCESS);
                                        
                                        try
                                        {
                                            ShutdownDalvonia();
                                            LogToFile("Dalvonia Killed. REVERT TO SELF. then run Dalvonia in session " + nSessionId, LogActionStatus.ACTION_SUCCESS);

                                            CommonWin32.RevertToSelf();

                                            //start Dalvonia in target session
                                            m_process = new UserProcess.ProcessStarter(m_sDalvoniaExePath, m_sDalvoniaExePath, "-DelayServer");

                                            m_process.SetLogger(oLogger);

                                            m_process.RunWithTokenInSessionEx(nSessionId);

                                            if (GetDalvoniaProcess() == null)
                                            {
                                                LaunchInSessionIdWithRetries(nSessionId);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            LogToFile("Failed to Kill Dalvonia . Reason : " + e.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
                                        }
                                    }
                                    else
                                    {
                                        LogToFile("No Dalvonia process is running on system", LogActionStatus.ACTION_SUCCESS);

                                        CommonWin32.RevertToSelf();
                                        LogToFile(string.Format("Launching {0} in Session: " + nSessionId, m_sDalvoniaExePath), LogActionStatus.ACTION_SUCCESS);

                                        //start Dalvonia in target session
                                        m_process = new UserProcess.ProcessStarter(m_sDalvoniaExePath, m_sDalvoniaExePath, "-DelayServer");
                                        
                                        m_process.SetLogger(oLogger);
                                        
                                        LogToFile("Calling RunWithTokenInSession. Token= " + m_UserSession.UserToken.ToString(), LogActionStatus.ACTION_SUCCESS);
                                        
										bool bRes = m_process.RunWithTokenInSessionEx(nSessionId);

                                        LogToFile("RunWithTokenInSession Succeeded: " + bRes.ToString(), LogActionStatus.ACTION_SUCCESS);
                                        if (bRes == false)
                                        {
                                            LogToFile(string.Format("Failed to run dalvonia."), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
                                            return;
                                        }
                                    }
								}
								else
								{
									if (GetDalvoniaProcess() == null)
									{
										RunInSessionZERO();
									}
								}
							}
						}
						else
						{
							LogToFile("Failed to query session information for session id: " + nSessionId, LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
							LogToFile("Reason: " + Marshal.GetLastWin32Error(), LogActionStatus.ACTION_SUCCESS, LogActionType.WARNING);
						}
					}
					catch (Exception ex)
					{
						LogToFile("Failed to check session information.", LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
						LogToFile("Exception: " + ex.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
					}
				}
				else
				{
					//user has logged off

					if (Environment.OSVersion.Version.Major < 6) //is WinXp
					{

						//The installer either logged off or switch user
						//we need to determine if the session that logged off is the installation session
						//if user session is the same as installation session, we need to move to system session
						//if installer is still logged in or is at switch user, we need to stay in the current session

						#region Winxp logged off

						string sSessionUser1 = string.Empty;
						string sSessionDomain1 = string.Empty;

						IntPtr pTmp = IntPtr.Zero;
						uint dwRetVal1 = 0;
						LogToFile("querying loggoff session info", LogActionStatus.ACTION_SUCCESS);

						if (
							CommonWin32.WTSQuerySessionInformation(
								IntPtr.Zero,
								nSessionId,
								CommonWin32.WTS_INFO_CLASS.WTSUserName,
								out pTmp,
								out dwRetVal1
								) &&
							pTmp != IntPtr.Zero
							)
						{
							sSessionUser1 = Marshal.PtrToStringAnsi(pTmp);
							LogToFile("Session username: " + sSessionUser1, LogActionStatus.ACTION_SUCCESS);
							CommonWin32.WTSFreeMemory(pTmp);
						}

						IntPtr pTmp1 = IntPtr.Zero;

						if (
							CommonWin32.WTSQuerySessionInformation(
								IntPtr.Zero,
								nSessionId,
								CommonWin32.WTS_INFO_CLASS.WTSDomainName,
								out pTmp1,
								out dwRetVal1
								) &&
							pTmp1 != IntPtr.Zero
							)
						{
							sSessionDomain1 = Marshal.PtrToStringAnsi(pTmp1);
							LogToFile("Session Domain: " + sSessionDomain1, LogActionStatus.ACTION_SUCCESS);
							CommonWin32.WTSFreeMemory(pTmp1);
						}
						else
						{
							LogToFile("Failed to query domain name, Reason: " + Marshal.GetLastWin32Error(), LogActionStatus.ACTION_SUCCESS);
						}

						string sUsername1 = string.Empty;
						string sDomain1 = string.Empty;
						string sSid1 = string.Empty;
						GetInstallerUsernameAndDomain(out sUsername1, out sDomain1 , out sSid1);

						LogToFile("Installer name: " + sUsername1, LogActionStatus.ACTION_SUCCESS);
						LogToFile("Installer domain: " + sDomain1, LogActionStatus.ACTION_SUCCESS);

                        string sCombo = sSessionUser1;
                        if (!string.IsNullOrEmpty(sSessionDomain1))
                        {
                            sCombo += "@" + sSessionDomain1;
                        }
						string sloggoutSid = "";
						try
						{
							sloggoutSid = WindowsAccountManager.GetAccountSid(sCombo);
						}
						catch (Exception e)
						{
							LogException("Failed getting session SID: ", e);
						}

						LogToFile("Installer SID: " + sSid1, LogActionStatus.ACTION_SUCCESS);
						LogToFile("Logoff session SID: " + sloggoutSid, LogActionStatus.ACTION_SUCCESS);

						//determine if the installer has logged off
						bool bIsInstaller = false;
						bool bInstallerUserNameInFile = false;

						if (!string.IsNullOrEmpty(sloggoutSid) && !string.IsNullOrEmpty(sSid1) && (sloggoutSid.CompareTo(sSid1) == 0))
						{
							LogToFile("Logged off session is installer (SID match)", LogActionStatus.ACTION_SUCCESS);
							bIsInstaller = true;
						}

						if (string.IsNullOrEmpty(sSessionUser1) || string.IsNullOrEmpty(sUsername1))
						{
							bInstallerUserNameInFile = false;
						}
						else
						{
							bInstallerUserNameInFile = true;
						}

						if (string.Compare(sSessionUser1, sUsername1, StringComparison.OrdinalIgnoreCase) == 0)
						{
							if (string.IsNullOrEmpty(sSessionDomain1) || string.IsNullOrEmpty(sDomain1) ||  (string.Compare(sSessionDomain1, sDomain1, true) == 0))
							{
								LogToFile("Logged off session is installer (username/domain match)", LogActionStatus.ACTION_SUCCESS);
								bIsInstaller = true;
							}
						}

						if (string.IsNullOrEmpty(sUsername1))
						{
							LogToFile("Failed to get installer username from file", LogActionStatus.ACTION_SUCCESS);
						}

						if (bInstallerUserNameInFile == true) //can continue only if we can get user name and domain from file
						{
							if (bIsInstaller == true)
							{
								if (UserProcess.ProcessStarter.IsUserStillActiveXP(sSessionUser1, sSessionDomain1, sloggoutSid , ref nSessionId))
								{
									return; //we are done, dalvonia is running in the logged in session 
								}
								else
								{
									LogToFile("Logoff - installer is not active", LogActionStatus.ACTION_SUCCESS);

									if (GetDalvoniaProcess() == null)
									{
										LogToFile("Running in session 0", LogActionStatus.ACTION_SUCCESS);
										LogonInstaller(); //Attempt to logon the installer's user
										RunInSessionZERO();
									}
								}
							}
						}
						else
						{
							LogToFile("Failed querying loged off session info, enumerating logged in session and checking if installer is still active", LogActionStatus.ACTION_SUCCESS);

							//we failed to query this session, consider the process has logged off and move to session 0
							int nWLogSessionId = 0;
							if (IsInstallerStillActive(out nWLogSessionId) == false)
							{
								LogToFile("Installer logged off, running Dalvonia in SYSTEM Mode", LogActionStatus.ACTION_SUCCESS);
								LogonInstaller(); //Attempt to logon the installer's user
								RunInSessionZERO();
							}
						}

						#endregion
					}
					else
					{
						#region Win7

						int nWLogSessionId = 0;

						if (IsInstallerStillActive(out nWLogSessionId) == true)
						{
							//let's keep the same status quo
						}
						else
						{
							LogonInstaller(); //Attempt to logon the installer's user

							//Launch in session zero
							RunInSessionZERO();
						}
						#endregion
					}
				}
			}
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            LogToFile("Session change detected: " + changeDescription.Reason, LogActionStatus.ACTION_SUCCESS);
			try
			{

				if(IsServer() == true && _eventCheckSession != null)
				{
					switch(changeDescription.Reason)
					{
						case SessionChangeReason.SessionLogon:
						{
							_eventCheckSession.BeginInvoke(changeDescription.SessionId , true , null , null);
							break;
						}
						case SessionChangeReason.SessionLogoff:
						{
							_eventCheckSession.BeginInvoke(changeDescription.SessionId , false , null , null);
							break;
						}
					}
				}
			}
			catch(Exception e)
			{
			}
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			// 
			// PritaFen
			// 
			this.ServiceName = "Backup Agent Service";
		}

		public enum LogonType : int
		{
			/// <summary>
			/// This logon type is intended for users who will be interactively using the computer, such as a user being logged on
			///  by a terminal server, remote shell, or similar process.
			/// This logon type has the additional expense of caching logon information for disconnected operations;
			/// therefore, it is inappropriate for some client/server applications,
			/// such as a mail server.
			/// </summary>
			Interactive = 2,

			/// <summary>
			/// This logon type is intended for high performance servers to authenticate plaintext passwords.
			/// The LogonUser function does not cache credentials for this logon type.
			/// </summary>
			Network = 3,

			/// <summary>
			/// This logon type is intended for batch servers, where processes may be executing on behalf of a user without
			/// their direct intervention. This type is also for higher performance servers that process many plaintext
			/// authentication attempts at a time, such as mail or web servers.
			/// The LogonUser function does not cache credentials for this logon type.
			/// </summary>
			Batch = 4,

			/// <summary>
			/// Indicates a service-type logon. The account provided must have the service privilege enabled.
			/// </summary>
			Service = 5,

			/// <summary>
			/// This logon type is for GINA DLLs that log on users who will be interactively using the computer.
			/// This logon type can generate a unique audit record that shows when the workstation was unlocked.
			/// </summary>
			Unlock = 7,

			/// <summary>
			/// This logon type preserves the name and password in the authentication package, which allows the server to make
			/// connections to other network servers while impersonating the client. A server can accept plaintext credentials
			/// from a client, call LogonUser, verify that the user can access the system across the network, and still
			/// communicate with other servers.
			/// NOTE: Windows NT:  This value is not supported.
			/// </summary>
			NetworkClearText = 8,
			/// <summary>
			/// This logon type allows the caller to clone its current token and specify new credentials for outbound connections.
			/// The new logon session has the same local identifier but uses different credentials for other network connections.
			/// NOTE: This logon type is supported only by the LOGON32_PROVIDER_WINNT50 logon provider.
			/// NOTE: Windows NT:  This value is not supported.
			/// </summary>
			NewCredentials = 9
		}

		private enum LogonProvider : int
		{
			/// <summary>
			/// Use the standard logon provider for the system.
			/// The default security provider is negotiate, unless you pass NULL for the domain name and the user name
			/// is not in UPN format. In this case, the default provider is NTLM.
			/// NOTE: Windows 2000/NT:   The default security provider is NTLM.
			/// </summary>
			Default = 0,
			WinNT35 = 1,
			WinNT40 = 2,
			WinNT50 = 3
		}

		public delegate void MyCallBack(string sPathWParams);
		public void MessageReceiverThread(Object o)
		{
            LogToFile("MessageReceiverThread Started....", LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			MyCallBack cb  = (MyCallBack)o;
			Mutex myMutex  = null;
			EventWaitHandle myEventHandle = null;
			MemoryMappedFile messageMemBlock = null;
			bool bCreated = false;

			try
			{
				//gives well-known SID client proc's rights to start on win2k
				MutexSecurity mutexSD = new MutexSecurity();
				SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

				MutexAccessRule mutexAR = new MutexAccessRule(worldSid, MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow);
				mutexSD.AddAccessRule(mutexAR);

				string sMutexName = (string)Settings.GetInstance().GetValue("mutexs:GUID_MESSAGE_RECIEVER_MUTEX", Settings.SettingsType.REGISTRY);

				try
				{
					myMutex = new Mutex(false, sMutexName, out bCreated, mutexSD);
				}
				catch (Exception e)
				{
					LogToFile("Failed creating MESSAGE mutex" + e.Message, LogActionStatus.ACTION_SUCCESS);
				}

				//gives well-known SID client proc's rights to start on win2k
				EventWaitHandleSecurity eventSD = new EventWaitHandleSecurity();
				eventSD.AddAccessRule(
					new EventWaitHandleAccessRule(worldSid,
					EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize,
					AccessControlType.Allow));

				string sEventname = (string)Settings.GetInstance().GetValue("mutexs:GUID_MESSAGE_AGENT_SERVICE_EVENT", Settings.SettingsType.REGISTRY);

				try
				{
					myEventHandle = new EventWaitHandle(false, EventResetMode.ManualReset, sEventname, out bCreated, eventSD);
				}
				catch (Exception e)
				{
					LogToFile("Failed creating MESSAGE event" + e.Message, LogActionStatus.ACTION_SUCCESS);
					
					LogToFile("Try open existing event", LogActionStatus.ACTION_SUCCESS);
					try
					{
						myEventHandle = EventWaitHandle.OpenExisting(sEventname , EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize);
					}
					catch (Exception e1)
					{
						LogToFile("Failed opening existing MESSAGE event" + e1.Message, LogActionStatus.ACTION_SUCCESS);
					}
				}

				string sShareMemFileName = (string)Settings.GetInstance().GetValue("mutexs:GUID_MESSAGE_AGENT_SERVICE_MUTEX", Settings.SettingsType.REGISTRY);
				try
				{
					messageMemBlock = new MemoryMappedFile(@"", MapProtection.PageReadWrite, MapAccess.FileMapAllAccess, 2048, sShareMemFileName);
				}
				catch (Exception e)
				{
					LogToFile("Failed creating memory mapped file" + e.Message, LogActionStatus.ACTION_SUCCESS);
				}

				SetKernelObjectDACL(sShareMemFileName);
			}
			catch (Exception e)
			{
				LogToFile(string.Format("Exception happened while initializing Kernel Objects . Desc : {0}", e.Message), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

				LogToEventViewer("Exception happened while initializing Kernel Objects . Desc : " + e.Message , EventLogEntryType.Error);
			}

			WaitHandle[] waithandles = new WaitHandle[] { myEventHandle, this.m_evtTerminateSignal };
			WaitHandle[] mutex_waithandles = new WaitHandle[] { myMutex, this.m_evtTerminateSignal };
			bool bMutexLocked = false;

			try
			{
				// Get the block of information sent by the client (the buffer)
				bool bExit = false;
				while (true == !bExit)
				{
					try
					{
						LogToFile("Waiting for 'Message posted' event to be triggered by a client", LogActionStatus.ACTION_FAILED, LogActionType.INFO);

						int nmsgNumber = WaitHandle.WaitAny(waithandles);
						if (nmsgNumber == 1)
						{
							LogToFile("Terminate Signal has been received while waiting for command", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
							this.m_evtTerminateSignal.Reset();
							return;
						}
						//Work on request because the buffer is posted
						LogToFile(string.Format("Message posted event has been triggered by client"), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

						//reset the receiver event
						myEventHandle.Reset();

						nmsgNumber = WaitHandle.WaitAny(mutex_waithandles);
						if (nmsgNumber == 1)
						{
							LogToFile("Terminate Signal has been received while acquiring Mutex", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
							this.m_evtTerminateSignal.Reset();
							return;
						}

						//Mutex acquired
						bMutexLocked = true;

						//Read the request from the shared buffer.
						BinaryFormatter bf = new BinaryFormatter();
						bf.Binder = new StringOnlyBinder();

						MapViewStream viewStream = messageMemBlock.MapView(MapAccess.FileMapAllAccess, 0, 2048, "");
						viewStream.Position = 0;
						Object sRequest = bf.Deserialize(viewStream);
						viewStream.Close();

						cb((string)sRequest);
					}
					catch (Exception e)
					{
						LogToFile(string.Format("Exception occured while processing incoming messages from clients . Desc : <{0}> ", e.Message), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
						LogToEventViewer("Exception occurred while processing incoming messages from clients . Desc : " + e.Message, EventLogEntryType.Error);
					}
					finally
					{
						if (bMutexLocked == true)
						{
							myMutex.ReleaseMutex();
							bMutexLocked = false;
						}
					}
				}
			}
			catch (Exception e)
			{
				if (myEventHandle != null)
				{
					myEventHandle.Reset();
				}
			}
			LogToFile("Exiting receiver thread", LogActionStatus.ACTION_SUCCESS);
		}
		
		public static string[] CommandLineToArgs(string commandLine)
		{
			int argc;
			var argv = CommonWin32.CommandLineToArgvW(commandLine, out argc);
			if (argv == IntPtr.Zero)
				throw new System.ComponentModel.Win32Exception();
			try
			{
				var args = new string[argc];
				for (var i = 0; i < args.Length; i++)
				{
					var p = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
					args[i] = Marshal.PtrToStringUni(p);
				}

				return args;
			}
			finally
			{
				Marshal.FreeHGlobal(argv);
			}
		}

		protected void OnExecuteRequest(string sPathWParams)
		{
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(string.Empty);;
			
            LogToFile(string.Format("[PROCESS-TRACK] OnExecuteRequest START - ThreadID:{0}, Time:{1}, Params:{2}",
                Thread.CurrentThread.ManagedThreadId, DateTime.Now.ToString("HH:mm:ss.fff"), sPathWParams),
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            
            LogToFile(string.Format("Execute Request received {0}", sPathWParams), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			Console.WriteLine("Message Received in Main Thread : {0}", sPathWParams);

			string[] requestTokens = sPathWParams.Split('|');

			if (requestTokens.Length < 1)
			{
				LogToFile(string.Format("String <{0}> doesn't contain \"|\" separated tokens ", sPathWParams), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				return;
			}

			LogToFile(string.Format("After splitting , we got {0} tokens in array ", requestTokens.Length), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			LogToFile(string.Format("Executable Path :  <{0}> ", requestTokens[0] ?? ""), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			LogToFile(string.Format("Arguments       :  <{0}> ", requestTokens[1] ?? ""), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			LogToFile(string.Format("Requester Info  :  <{0}> ", requestTokens[2] ?? ""), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			string sUser, sDomain, sSID;

			try
			{
				Arguments Requesterinfo = new Arguments(CommandLineToArgs(requestTokens[2]));
				sUser = Requesterinfo["usr"] ?? "";
				sDomain = Requesterinfo["dom"] ?? "";
				sSID = Requesterinfo["sid"] ?? "";
			}
			catch (Exception e)
			{
				sSID = sDomain = sUser = string.Empty;
			}

			string sRequestedExePath = requestTokens[0];
			string sRequestedExeName = Path.GetFileNameWithoutExtension(sRequestedExePath);
			string sMainProcessName = GetDalvoniaProcessName();

			LogToFile(string.Format("[PROCESS-TRACK] Requested exe: {0}, Main process name: {1}", sRequestedExeName, sMainProcessName), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			//update installers are always allowed to run
			bool bIsUpdateInstaller = sRequestedExePath.IndexOf("UCache", StringComparison.OrdinalIgnoreCase) >= 0 || Regex.IsMatch(sRequestedExeName, "^\\d+\\.\\d+\\.\\d+");
			bool bIsMainApp = string.Equals(sRequestedExeName, sMainProcessName, StringComparison.OrdinalIgnoreCase);

			if (bIsUpdateInstaller)
			{
				LogToFile(string.Format("[PROCESS-TRACK] Detected UPDATE INSTALLER: {0} - ALLOWING launch", sRequestedExeName), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			}
			else if (bIsMainApp)
			{
				Process proc = GetDalvoniaProcess();

				if (proc != null)
				{
					LogToFile(string.Format("[PROCESS-TRACK] Process check - FOUND existing process: PID={0}, SessionId={1}", proc.Id, proc.SessionId), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

					string sForwardArgs = requestTokens.Length > 1 ? (requestTokens[1] ?? "").Trim() : "";
					if (!string.IsNullOrEmpty(sForwardArgs))
					{
						LogToFile(string.Format("[PROCESS-TRACK] App already running BUT has args: '{0}' - ALLOWING launch to forward command", sForwardArgs), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
					}
					else
					{
						LogToFile(string.Format("[PROCESS-TRACK] SKIPPING launch - CloudBackup already running (PID:{0}), no args to forward", proc.Id), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
						LogToFile(string.Format("[PROCESS-TRACK] OnExecuteRequest END - Action: SKIPPED (process already exists, no args to forward)"), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
						return;//just ignore we already have dalvonia running
					}
				}
				else
				{
					LogToFile(string.Format("[PROCESS-TRACK] Process check - NOT FOUND, proceeding with launch"), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				}
			}
			else
			{
				LogToFile(string.Format("[PROCESS-TRACK] Requested exe '{0}' is NOT main app '{1}' - ALLOWING launch", sRequestedExeName, sMainProcessName), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			}

			if (runInActiveUserSession(requestTokens, sUser, sDomain, sSID))
			{
				LogToFile(string.Format("<{0}> ran successfully", requestTokens[0]), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				LogToFile(string.Format("[PROCESS-TRACK] OnExecuteRequest END - Action: LAUNCHED successfully"), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			}
			else
			{
				LogToFile(string.Format("Failed to execute   :  <{0}> ", requestTokens[0]), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				LogToFile(string.Format("[PROCESS-TRACK] OnExecuteRequest END - Action: LAUNCH FAILED"), LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			}
		}

		protected bool runInActiveUserSession(string[] args, string username = "", string domain = "", string sSID = "")
		{		
            LogToFile(string.Format("[LAUNCH-TRACK] runInActiveUserSession START - Exe:{0}, Args:{1}, User:{2}@{3}",
                args != null && args.Length > 0 ? args[0] : "null", 
                args != null && args.Length > 1 ? args[1] : "null",
                username, domain),
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            
			if (args == null)
			{
                LogToFile(string.Format("[LAUNCH-TRACK] runInActiveUserSession END - Returning:false (args is null)"),
                    LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				return false;
			}

			string sCmd = "\"" + args[0] + "\" \"" + args[1] + "\"";

            if (Settings.GetInstance().IsSystemBackup())
            {
                LogToFile(string.Format("[LAUNCH-TRACK] IsSystemBackup=true, using RunAppNoImpersonation"),
                    LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				int nres = RunAppNoImpersonation(args[0], args[1]);
				bool bRes1 = (nres == 0);
                LogToFile(string.Format("[LAUNCH-TRACK] runInActiveUserSession END - SystemBackup result:{0}, Returning:{1}", nres, bRes1),
                    LogActionStatus.ACTION_FAILED, LogActionType.INFO);
				return bRes1; //just allow for update incases the client is running

            }

			LogToFile(string.Format("Now will lunch   <{0}>   ", sCmd), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

			LogToFile("Requester username: " + username, LogActionStatus.ACTION_SUCCESS);
			LogToFile("Requester domain: " + domain, LogActionStatus.ACTION_SUCCESS);
			LogToFile("Requester SID: " + sSID, LogActionStatus.ACTION_SUCCESS);

			UserProcess.ProcessStarter lpApp;

            lpApp = new UserProcess.ProcessStarter(args[0], args[0], args[1], username, domain, sSID);
			
			lpApp.SetLogger(this.oLogger);

			LogToFile("Running process: " + args[0], LogActionStatus.ACTION_SUCCESS);

            LogToFile("[LAUNCH-TRACK] Attempting RunUser() method", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
            bool bRes = lpApp.RunUser();
            LogToFile(string.Format("[LAUNCH-TRACK] RunUser() result: {0}", bRes), LogActionStatus.ACTION_FAILED, LogActionType.INFO);

            if (bRes == false)
            {
                LogToFile("Failed to start dalvonia normally, reverting to token method", LogActionStatus.ACTION_SUCCESS);
                
                LogToFile("[LAUNCH-TRACK] RunUser FAILED - Falling back to RunInSessionZERO", LogActionStatus.ACTION_FAILED, LogActionType.INFO);
                
                try
                {
                    int zeroResult = RunInSessionZERO(args[0], args[1]);
                    bRes = (zeroResult == 0);
                    LogToFile(string.Format("[LAUNCH-TRACK] RunInSessionZERO completed - Result:{0}, Success:{1}", zeroResult, bRes), 
                        LogActionStatus.ACTION_FAILED, LogActionType.INFO);
                }
                catch (Exception e1)
                {
                    LogToFile("Could not run process, Reason: " + e1.Message, LogActionStatus.ACTION_SUCCESS, LogActionType.EXCEPTION);
                    LogToFile(string.Format("[LAUNCH-TRACK] RunInSessionZERO EXCEPTION - {0}", e1.Message), 
                        LogActionStatus.ACTION_FAILED, LogActionType.INFO);
                    bRes = false;
                }
            }

            LogToFile(string.Format("[LAUNCH-TRACK] runInActiveUserSession END - Returning:{0}", bRes), 
                LogActionStatus.ACTION_FAILED, LogActionType.INFO);
			return bRes;
        }


	}//eoc

} //eons
