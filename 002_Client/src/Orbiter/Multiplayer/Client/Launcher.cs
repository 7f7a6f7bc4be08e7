using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Orbiter.Multiplayer.Client
{
    /// <summary>
    /// Forwards native calls to a managed object through reflection; every call uses the stored
    /// MethodInfo or PropertyInfo against the same target instance.
    /// </summary>
    public class Launcher
    {
        #region Methods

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

            // A null pointer yields a null string, which is passed on unchanged to the managed
            // side.
            pMessage = Marshal.PtrToStringAnsi(new IntPtr (message));

            // The argument array length and types must match the target method's parameters, or
            // Invoke throws TargetParameterCountException or ArgumentException.
            add.Invoke(managed, new string[] {pMessage});
        }

        /*****
         *
         * Check SNTP server
         *
         *****/
        public unsafe bool CheckSNTPServer()
        {
            // The managed result is re-marshalled to ANSI only to test its first byte: a nonzero
            // first character means the server check passed, and an empty string yields false
            // since only the terminator is read.
            IntPtr ptr1 = Marshal.StringToHGlobalAnsi(((StringBuilder)generateSNTPLog.Invoke(managed, null)).ToString());
            bool result = *(byte*)ptr1.ToPointer() != 0;
            // The unmanaged copy must be freed here, since StringToHGlobalAnsi allocates on every
            // call.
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
            // The unboxing cast requires the managed method to return an IntPtr.
            return (IntPtr)getNewWindow.Invoke (managed, null);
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

            // The level is boxed as an int, so the managed Log method must take an int in that
            // position.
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
            // The four samples are passed in order t1 to t4; reordering them changes what the
            // managed side receives.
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

            // The unboxing cast requires the managed method to return exactly int.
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
                // The unboxing cast requires the managed property to be exactly double.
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

        #endregion

        #region Variables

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
