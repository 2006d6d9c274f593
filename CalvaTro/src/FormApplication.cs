using System;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using CalvaTro.UI;
using System.Drawing;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using CalvaTro.Exceptions;
using System.Runtime.InteropServices;

namespace CalvaTro
{
    /// <summary>
    /// Hosts one copy of a product's console: enforces a single instance, runs framework
    /// initialisation on a worker thread behind the splash screen, then runs the message loop on
    /// the main form. TProductInfo needs a public parameterless constructor because it is created
    /// here.
    /// </summary>
    public class FormApplication<TProductInfo> where TProductInfo: IProductInformation  , new()
    {
        private TProductInfo productInformation;
        private Controller frameworkController;
        private bool checkForNewerBuilds;
        private Size minMainFormSize;
        private Size mainFormSize;
        private Icon mainFormIcon;
        private ResourceManager resourceManager;
        private FrmMain mainForm;
        private Form splashScreen;
        private static Mutex onlyOneInstance;
        private Exception initializationError;
        private IAppInitializer applicationInitializer;


        /// <summary>
        /// Constructor.
        /// </summary>
        public FormApplication()
        {
            Initialize(true);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bringExistingInstanceToFront">If this parameter is true and another instance is already running, that instance's main window
        /// is brought to the front. In either case an instance that is not allowed to start throws an exception.</param>
        public FormApplication(bool bringExistingInstanceToFront)
        {
            Initialize(bringExistingInstanceToFront);

        }

        /// <summary>
        /// Initialize the object. 
        /// </summary>
        /// <param name="bringExistingInstanceToFront">If this parameter is true and another instance is already running, that instance's main window
        /// is brought to the front. In either case an instance that is not allowed to start throws an exception.</param>
        private void Initialize(bool bringExistingInstanceToFront)
        {
            GarreNo.LANDETROLog.InitializeLogging();
            // Must be set before any form or control is created; afterwards the mode can no longer
            // be changed and the call throws.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

            // Visual styles and text rendering must be configured before the first window is
            // created, which is why they come before CreateMainForm in Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            productInformation = new TProductInfo();
            frameworkController = new Controller(productInformation);
            // The controller is already built when a second instance is rejected, so the exception
            // reaches the caller after product information and logging are set up.
            if (!StartMutex(bringExistingInstanceToFront))
            {
                throw new InstanceAlreadyRunningException();
            }
        }
        
        /// <summary>
        /// Method that logs all exceptions that are unhandled.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">exception arguments</param>
        void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Error, "UNHANDLED EXCEPTION: " + e.Exception.ToString() + "\n Exception callstack: " + e.Exception.StackTrace, new object[0]);
        }

        /// <summary>
        /// Launch the application and its initialization.
        /// </summary>
        public void Run()
        {
            CreateMainForm();
            // The worker's Invoke on the main menu runs on this thread only once the menu has a
            // handle (under Mono it otherwise runs on the worker), so the handles of the menu and
            // of the main form are made here.
            IntPtr mainMenuHandle = FrmMain.MainMenuStrip.Handle;
            // Subscribed before the message loop starts so library preloading and hiding the
            // splash screen happen when the main form first loads.
            FrmMain.Load += FrmMain_Load;
            ShowSplashScreen();
            // Framework initialisation runs off the UI thread so the splash screen stays painted;
            // menu work is marshalled back through Invoke in Initialize().
            Thread initializationThread = new Thread(new ThreadStart(InitializeThread));
            initializationError = null;
            initializationThread.IsBackground = true;
            initializationThread.Start();
            // Pumps messages while the worker runs. Without DoEvents the Invoke from the worker
            // would wait on this thread forever and initialisation would deadlock.
            while (initializationThread.IsAlive)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }
            // A failure on the worker is rethrown here on the calling thread, so Application.Run
            // is never reached and the main form never opens.
            if (initializationError != null)
            {
                throw initializationError;
            }
            //start the application
            Application.Run(MainForm);
        }

        /// <summary>
        /// Method that initializes the mutex.
        /// </summary>
        /// <param name="bringExistingInstanceToFront">bool value that establishes if an existing main form of the application that is already loaded should be brought forward for the view</param>
        /// <returns>True if this is the only running instance.</returns>
        private bool StartMutex(bool bringExistingInstanceToFront)
        {
            MutexSecurity security = new MutexSecurity();
            // Grants full control of the mutex to the well-known Everyone identity, so a copy
            // started under another account can still open the named mutex.
            SecurityIdentifier sid = new SecurityIdentifier("S-1-1-0");
            MutexAccessRule rule = new MutexAccessRule(sid, MutexRights.FullControl, AccessControlType.Allow);
            security.AddAccessRule(rule);
            bool createdNew;
            // The "Global\\" prefix makes the name visible across all sessions, so only one copy
            // runs per machine, not per logon. The name comes from the process name, so renaming
            // the executable gives a separate instance.
            onlyOneInstance = new Mutex(true, "Global\\" + Process.GetCurrentProcess().ProcessName, out createdNew, security);
            // A zero timeout tests ownership without waiting; the mutex is also requested as
            // initially owned, so a new mutex is held by this thread.
            if (onlyOneInstance.WaitOne(0, false))
            {
                // The mutex is also held in a static field; it must live for the whole process, or
                // another copy could start once it is collected.
                System.GC.KeepAlive(onlyOneInstance);
                return true;
            }
            else
            {
                if(bringExistingInstanceToFront)
                    BringMainAppWindowToFront();                
                return false;
            }
        }

        /// <summary>
        /// Find the window of the process that has the name equal to the short name of the product.
        /// If the window is minimized, restore it. Set focus on the window.
        /// </summary>
        /// <returns>True if the window has been found.</returns>
        public bool BringMainAppWindowToFront()
        {
            
            // The window is found by its exact title, so it only works while the main form's Text
            // still equals ShortName, as set in CreateMainForm.
            IntPtr windowFound = ApiUtils.FindWindow(null, productInformation.ShortName);
            if (windowFound != IntPtr.Zero)
            {
                // if window minimized, restore it before giving focus
                ApiUtils.WINDOWPLACEMENT wp = new ApiUtils.WINDOWPLACEMENT();
                // The placement structure's length must be set before GetWindowPlacement is
                // called.
                wp.length = Marshal.SizeOf(wp);
                ApiUtils.GetWindowPlacement(windowFound, ref wp);                
                // Any state other than normal, including maximised, is restored, so a maximised
                // window comes back in its normal size.
                if (wp.showCmd != ApiUtils.SHOWNORMAL)
                {
                    wp.showCmd = ApiUtils.SW_RESTORE;
                    ApiUtils.SetWindowPlacement(windowFound, ref wp);
                }
                ApiUtils.SetForegroundWindow(windowFound);
                return true;
            }
            return false;
        }

        /// <summary>
        /// FrmMain_Load handler that preloads the configured libraries and hides the splash screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FrmMain_Load(object sender, EventArgs e)
        {
            CacheLibraries();
            HideSplashScreen();
        }
        /// <summary>
        /// Runs on the background thread; the exception is stored so Run can rethrow it on the main
        /// thread.
        /// </summary>
        private void InitializeThread()
        {
            try
            {
                Initialize();
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Error, "Application failed to initialize.", new object[0]);
                initializationError = ex;
            }
        }
        /// <summary>
        /// Force caching all the libraries listed in the toolcfg_frameworkConfig.xml, section Preload.
        /// </summary>
        private void CacheLibraries()
        {
            GarreNo.LANDETROLog.LogInfo(">>");
            try
            {
                string filename = productInformation.DataPath + "\\toolcfg_frameworkConfig.xml";
                // A missing config file just skips preloading; any error is logged and startup
                // continues.
                if (System.IO.File.Exists(filename))
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external DTDs and entities in the file are not fetched
                    // while it is read.
                    doc.XmlResolver = null;
                    doc.Load(filename);
                    XmlNodeList nodes = doc.SelectNodes("//Preload/dll");
                    foreach (XmlNode node in nodes)
                    {
                        ApiUtils.InitLibCahe(node.InnerText);
                    }

                }

            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogInfo("Exception in CacheLibraries: " + ex.Message);
            }
            GarreNo.LANDETROLog.LogInfo("<<");
        }

        /// <summary>
        /// Create the product's main form.
        /// </summary>
        private void CreateMainForm()
        {
            FrmMain app = new FrmMain(frameworkController);
            // The form is sized from MainFormSize and MinMainFormSize, so set these, MainFormIcon
            // and CheckForNewerBuilds before Run; later changes are ignored.
            app.Size = MainFormSize;
            app.MinimumSize = MinMainFormSize;            
            app.Icon = mainFormIcon;
            // The title must stay equal to ShortName; BringMainAppWindowToFront finds the running
            // copy by this text.
            app.Text = productInformation.ShortName;
            FrmMain = app;
            if (checkForNewerBuilds)
            {
                app.CheckForNewerBuilds(productInformation);
            }
        }

        /// <summary>
        /// Initialize the framework controller and build the main menu.
        /// </summary>
        private void Initialize()
        {
            
            // Runs on the worker thread. FrmMain is created earlier in Run, so it is never null
            // here.
            if (!frameworkController.Initialize(FrmMain, resourceManager, applicationInitializer))
            {
                throw new FailedToInitializeException();
            }

            //add the in-house plugins into the menu          
            FrmMain.MainMenuStrip.Invoke(new MenuInitialize(InitializeMenu));

        }

        /// <summary>
        /// Delegate that is used to initialize the main menu.
        /// </summary>
        private delegate void MenuInitialize();
        /// <summary>
        /// Helper method to add the main menu of the application.
        /// </summary>
        private void InitializeMenu()
        {
            GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Information, "Loading main menu...", new object[0]);
            //add the in-house plugins into the menu         
            frameworkController.BuildMainMenu();
        }

        public bool HasAdminPrivileges
        {
            get
            {
                WindowsIdentity winIdentity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(winIdentity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        public bool CheckForNewerBuilds
        {
            get
            {
                return checkForNewerBuilds;
            }
            set
            {
                checkForNewerBuilds = value;
            }
        }

        /// <summary>
        /// Show the splash screen, if it exists.
        /// </summary>
        public void ShowSplashScreen()
        {
            if (!(this.SplashScreen != null))
            {
                return;
            }
            // Owned by the main form so it stays above it and closes with it.
            this.SplashScreen.Owner = this.FrmMain;
            this.SplashScreen.ShowInTaskbar = false;
            this.SplashScreen.StartPosition = FormStartPosition.CenterScreen;
            this.SplashScreen.Show();
            // Forces an immediate paint, since the message loop has not started yet.
            this.SplashScreen.Refresh();
        }

        /// <summary>
        /// Hide the splash screen, if it exists.
        /// </summary>
        public void HideSplashScreen()
        {
            if (this.SplashScreen != null)
            {
                this.SplashScreen.Hide();
            }

        }

        /// <summary>
        /// The main form of the application.        
        /// </summary>
        private FrmMain FrmMain
        {
            get
            {
                return this.mainForm;
            }
            set
            {
                this.mainForm = value;
            }
        }
        public System.Windows.Forms.Form MainForm
        {
            get
            {
                return mainForm;
            }
        }
        /// <summary>
        /// The custom splash screen, if desired.
        /// If it's null, no splash screen is displayed.
        /// </summary>
        public Form SplashScreen
        {
            get
            {
                return splashScreen;
            }
            set
            {
                splashScreen = value;
            }
        }

        /// <summary>
        /// The minimum size of the main form.
        /// </summary>
        public Size MinMainFormSize
        {
            get
            {
                return minMainFormSize;
            }
            set
            {
                minMainFormSize = value;
            }
        }

        /// <summary>
        /// The size of the main form.
        /// </summary>
        public Size MainFormSize
        {
            get
            {
                return mainFormSize;
            }
            set
            {
                mainFormSize = value;
            }
        }

        /// <summary>
        /// The icon of the main form. If it's null, no icon is set for the main form.
        /// </summary>
        public Icon MainFormIcon
        {
            get
            {
                return mainFormIcon;
            }
            set
            {
                mainFormIcon = value;
            }
        }

        /// <summary>
        /// The resource manager of the product, passed to the framework controller on initialization.
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                return resourceManager;
            }
            set
            {
                resourceManager = value;
            }
        }

        /// <summary>
        /// An object that does operations that should be performed at the initialization of the product.
        /// </summary>
        public IAppInitializer ApplicationInitializer
        {
            // Write-only; it must be assigned before Run, because the controller gets it during
            // initialisation.
            set
            {
                applicationInitializer = value;
            }
        }

        public IFramework Framework
        {
            get
            {
                return frameworkController;
            }
        }
    }


}
