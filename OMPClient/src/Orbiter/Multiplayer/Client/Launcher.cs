/*
 * Loads a managed component at run time and forwards native calls to it by reflection. The
 * constructor loads an assembly from a subfolder beside this one and creates one instance of a
 * type named in a constant. It then fills every private MethodInfo and PropertyInfo field with the
 * public member of the same name, case ignored, and stores thirteen native pointers into that
 * instance's properties. Every later method or property invokes its bound member, turning C
 * strings into managed strings on the way in and unboxing results on the way out, so the
 * constructor must finish before any other call.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Orbiter.Multiplayer.Client
{
    /// <summary>
    /// Keeps no state besides the managed instance and the reflected members bound to it; the
    /// virtual properties let a subclass replace any forwarding.
    /// </summary>
    public class Launcher
    {
        #region Constructor

        /*****
         *
         * Constructor: loads the managed part, binds the fields to its members and hands it
         * the native status values and the native logger function
         *
         *****/
        public Launcher(IntPtr pSynchronizationAverage, IntPtr pSynchronizationMaximum, IntPtr pSynchronizationMinimum,
            IntPtr pClockVisibility, IntPtr pClockPulseVisibility, IntPtr pSampleWaitTime, IntPtr pSynchronizationWaitTime,
            IntPtr pLogger, IntPtr pMjdAverage, IntPtr pMjdMaximum, IntPtr pMjdMinimum, IntPtr pSystemVisibility, IntPtr pPulse)
        {
            // Directory holding this assembly; if it sits in D:\Plugins, the component is looked
            // for at D:\Plugins\OMP\OrbiterMultiplayer.Client.dll.
            string pluginPath = Path.GetDirectoryName(typeof(Launcher).Assembly.Location);
            Assembly assembly = Assembly.LoadFrom(Path.Combine(Path.Combine(pluginPath, ManagedFolder), ManagedAssembly));

            // CreateInstance needs a public parameterless constructor and returns null when the
            // type name is not found, which makes the next line throw.
            managed = assembly.CreateInstance(ManagedType);
            Type type = managed.GetType();

            // The field names are the managed member names with a lower-case start.
            foreach (FieldInfo field in typeof(Launcher).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                // The managed field is an object and is skipped, as are the constants, which are
                // static. A member the component lacks leaves its field null, and the failure only
                // shows as a NullReferenceException on first use. An overloaded method name makes
                // GetMethod throw an ambiguous match instead.
                if (field.FieldType == typeof(MethodInfo))
                    field.SetValue(this, type.GetMethod(field.Name, MemberFlags));
                else if (field.FieldType == typeof(PropertyInfo))
                    field.SetValue(this, type.GetProperty(field.Name, MemberFlags));
            }

            // Must come after the binding loop, since these fields are null until then; each
            // managed property must be of type IntPtr, otherwise SetValue throws.
            synchronizationAverage.SetValue(managed, pSynchronizationAverage, null);
            synchronizationMaximum.SetValue(managed, pSynchronizationMaximum, null);
            synchronizationMinimum.SetValue(managed, pSynchronizationMinimum, null);
            clockVisibility.SetValue(managed, pClockVisibility, null);
            clockPulseVisibility.SetValue(managed, pClockPulseVisibility, null);
            sampleWaitTime.SetValue(managed, pSampleWaitTime, null);
            synchronizationWaitTime.SetValue(managed, pSynchronizationWaitTime, null);
            logger.SetValue(managed, pLogger, null);
            mjdAverage.SetValue(managed, pMjdAverage, null);
            mjdMaximum.SetValue(managed, pMjdMaximum, null);
            mjdMinimum.SetValue(managed, pMjdMinimum, null);
            systemVisibility.SetValue(managed, pSystemVisibility, null);
            pulse.SetValue(managed, pPulse, null);
        }

        #endregion

        #region Methods

        /*****
         *
         * Start function
         *
         *****/
        public void Start ()
        {
            start.Invoke (managed, null);
        }

        /*****
         *
         * Stop function
         *
         *****/
        public void Stop ()
        {
            stop.Invoke (managed, null);
        }

        /*****
         *
         * Update function
         *
         *****/
        public void Update()
        {
            update.Invoke (managed, null);
        }

        /*****
         *
         * Propagate function
         *
         *****/
        public void Propagate()
        {
            propagate.Invoke (managed, null);
        }

        /*****
         *
         * Add function
         *
         *****/
        public unsafe void Add (sbyte* message)
        {
            string pMessage;

            // Reads bytes up to the first zero byte; a null pointer yields a null string, which is
            // passed on unchanged.
            pMessage = Marshal.PtrToStringAnsi(new IntPtr (message));

            // A string array is accepted where Invoke expects object[], so the managed method must
            // take exactly one string.
            add.Invoke(managed, new string[] {pMessage});
        }

        /*****
         *
         * Up function: the previous command of the history
         *
         *****/
        public string Up ()
        {
            // A null history entry passes through the cast as null.
            return (string)up.Invoke (managed, null);
        }

        /*****
         *
         * Down function: the next command of the history
         *
         *****/
        public string Down ()
        {
            return (string)down.Invoke (managed, null);
        }

        /*****
         *
         * Generate SNTP log: one line per SNTP server
         *
         *****/
        public string GenerateSNTPLog()
        {
            // The managed method must return a StringBuilder; a null return throws here.
            return ((StringBuilder)generateSNTPLog.Invoke(managed, null)).ToString();
        }

        /*****
         *
         * Check SNTP server
         *
         *****/
        public unsafe bool CheckSNTPServer()
        {
            // Copies the same SNTP log text into an unmanaged, zero-terminated ANSI buffer.
            IntPtr ptr1 = Marshal.StringToHGlobalAnsi(((StringBuilder)generateSNTPLog.Invoke(managed, null)).ToString());
            // The first byte is the terminator only when the text is empty, so "" gives false and
            // any text starting with a character gives true.
            bool result = *(byte*)ptr1.ToPointer() != 0;
            // The buffer is released before returning, and nothing keeps the pointer.
            Marshal.FreeHGlobal(ptr1);
            return result;
        }

        /*****
         *
         * Get new window
         *
         *****/
        public IntPtr GetNewWindow()
        {
            // Unboxing requires the managed method to return exactly an IntPtr.
            return (IntPtr)getNewWindow.Invoke (managed, null);
        }

        /*****
         *
         * Save configuration
         *
         *****/
        public void SaveConfig()
        {
            saveConfig.Invoke(managed, null);
        }

        /*****
         *
         * Log message
         *
         *****/
        public unsafe void Log(int level, sbyte* message)
        {
            string pMessage;

            pMessage = Marshal.PtrToStringAnsi(new IntPtr(message));

            // An object array is needed here because the arguments mix an int and a string; the
            // level is boxed.
            log.Invoke(managed, new object[] {level, pMessage});
        }

        /*****
         *
         * Analysis step
         *
         *****/
        public void Analyse ()
        {
            analyse.Invoke (managed, null);
        }

        /*****
         *
         * PTP sample
         *
         *****/
        public void PTPSample(double t1, double t2, double t3, double t4)
        {
            // The four values are boxed and passed in the same order they arrive.
            ptpSample.Invoke(managed, new object[] {t1, t2, t3, t4});
        }

        /*****
         *
         * Compare versions
         *
         *****/
        public unsafe int CompareVersions (sbyte* v1, sbyte* v2)
        {
            string pV1;
            string pV2;

            pV1 = Marshal.PtrToStringAnsi(new IntPtr(v1));
            pV2 = Marshal.PtrToStringAnsi(new IntPtr(v2));

            // Unboxing requires the managed method to return an int; both strings may be null if
            // the pointers are null.
            return (int)compareVersions.Invoke(managed, new string[] { pV1, pV2 });
        }

        #endregion

        #region Attribute management

        /************
         *
         * Read Now (virtual property)
         *
         ************/
        public virtual double Now
        {
            get
            {
                // Each read goes to the managed instance, with no caching; a managed property of
                // another type than double throws InvalidCastException.
                return ((double)now.GetValue(managed, null));
            }
        }

        public virtual double NowLocal
        {
            get
            {
                return ((double)nowLocal.GetValue(managed, null));
            }
        }

        /************
         *
         * Connection settings (virtual properties)
         *
         ************/
        public virtual string Name
        {
            get { return ((string)name.GetValue(managed, null)); }
            // Writes straight into the managed instance, so the value persists only through that
            // instance, for example when SaveConfig is called.
            set { name.SetValue(managed, value, null); }
        }

        public virtual string Password
        {
            get { return ((string)password.GetValue(managed, null)); }
            set { password.SetValue(managed, value, null); }
        }

        public virtual string IP
        {
            get { return ((string)ip.GetValue(managed, null)); }
            set { ip.SetValue(managed, value, null); }
        }

        public virtual int TCP
        {
            get { return ((int)tcp.GetValue(managed, null)); }
            set { tcp.SetValue(managed, value, null); }
        }

        public virtual int UDP
        {
            get { return ((int)udp.GetValue(managed, null)); }
            set { udp.SetValue(managed, value, null); }
        }

        public virtual int Method
        {
            get { return ((int)method.GetValue(managed, null)); }
            set { method.SetValue(managed, value, null); }
        }

        public virtual string Scenario
        {
            // Only a getter is offered, so callers here can read the scenario but not change it.
            get { return ((string)scenario.GetValue(managed, null)); }
        }

        public virtual bool Container
        {
            get { return ((bool)container.GetValue(managed, null)); }
            set { container.SetValue(managed, value, null); }
        }

        public virtual bool QuickLaunch
        {
            get { return ((bool)quickLaunch.GetValue(managed, null)); }
            set { quickLaunch.SetValue(managed, value, null); }
        }

        public virtual bool QuickLeave
        {
            get { return ((bool)quickLeave.GetValue(managed, null)); }
            set { quickLeave.SetValue(managed, value, null); }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Subfolder relative to the directory of this assembly, not to the process working
        /// directory.
        /// </summary>
        private const string ManagedFolder = "OMP";
        private const string ManagedAssembly = "OrbiterMultiplayer.Client.dll";
        private const string ManagedType = "Orbiter.Multiplayer.Client.ManagedPart";
        /// <summary>
        /// IgnoreCase is what lets a lower-case field such as generateSNTPLog bind to a public
        /// member spelled GenerateSNTPLog.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;

        /// <summary>
        /// The single component instance every forwarded call and property access targets; set once
        /// in the constructor.
        /// </summary>
        private object managed;
        private MethodInfo start;
        private MethodInfo stop;
        private MethodInfo update;
        private MethodInfo propagate;
        private MethodInfo add;
        private MethodInfo up;
        private MethodInfo down;
        private MethodInfo generateSNTPLog;
        private MethodInfo getNewWindow;
        private MethodInfo saveConfig;
        private MethodInfo log;
        private MethodInfo analyse;
        private MethodInfo ptpSample;
        private MethodInfo compareVersions;
        private PropertyInfo now;
        private PropertyInfo nowLocal;
        private PropertyInfo synchronizationAverage;
        private PropertyInfo synchronizationMaximum;
        private PropertyInfo synchronizationMinimum;
        private PropertyInfo clockVisibility;
        private PropertyInfo clockPulseVisibility;
        private PropertyInfo sampleWaitTime;
        private PropertyInfo synchronizationWaitTime;
        private PropertyInfo logger;
        private PropertyInfo mjdAverage;
        private PropertyInfo mjdMaximum;
        private PropertyInfo mjdMinimum;
        private PropertyInfo systemVisibility;
        private PropertyInfo pulse;
        private PropertyInfo name;
        private PropertyInfo password;
        private PropertyInfo ip;
        private PropertyInfo tcp;
        private PropertyInfo udp;
        private PropertyInfo method;
        private PropertyInfo scenario;
        private PropertyInfo container;
        private PropertyInfo quickLaunch;
        private PropertyInfo quickLeave;

        #endregion
    }
}
