using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Orbiter.Multiplayer.Client;

[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("Simulator")]

internal partial class Module1
{
	/// <summary>
	/// Set once the default domain has been initialized; cleared at process exit.
	/// </summary>
	internal static bool yg;

	/// <summary>
	/// Set once this module has run the native startup; cleared at process exit.
	/// </summary>
	internal static bool yi;

	/// <summary>
	/// Set while a native startup run by this module still owes its _cexit.
	/// </summary>
	internal static bool ym;

	/// <summary>
	/// Number of live initializations; the one that brings it to zero calls aau.
	/// </summary>
	internal static int yj;

	/// <summary>
	/// The module's exit list, laid out like the app-domain one: capacity in entries, then the
	/// encoded begin and end.
	/// </summary>
	internal static uint ys;

	internal static unsafe delegate*<void>* yt;

	internal static unsafe delegate*<void>* yu;

	/// <summary>
	/// The keyboard filter in use, or null.
	/// </summary>
	internal static unsafe KeyboardFilter* es;

	/// <summary>
	/// The reasons are uint.MaxValue until one has been recorded.
	/// </summary>
	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static uint __native_vcclrit_reason = uint.MaxValue;

	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// Puts a GCHandle to a new Launcher into the first int of h; FreeGcRoot frees it. The pointers
	/// are the native status values the managed part reads and writes, logger is the native
	/// function that takes a level and a text.
	/// </summary>
	internal static unsafe Wrapper* ConstructWrapper(Wrapper* h, int* synchronizationAverage, int* synchronizationMaximum, int* synchronizationMinimum, int* clockVisibility, bool* clockPulseVisibility, int* sampleWaitTime, int* synchronizationWaitTime, void* logger, int* mjdAverage, int* mjdMaximum, int* mjdMinimum, bool* systemVisibility, int* pulse) {
		Launcher launcher = new Launcher(new IntPtr(synchronizationAverage), new IntPtr(synchronizationMaximum), new IntPtr(synchronizationMinimum), new IntPtr(clockVisibility), new IntPtr(clockPulseVisibility), new IntPtr(sampleWaitTime), new IntPtr(synchronizationWaitTime), new IntPtr(logger), new IntPtr(mjdAverage), new IntPtr(mjdMaximum), new IntPtr(mjdMinimum), new IntPtr(systemVisibility), new IntPtr(pulse));
		*(int*)h = ((IntPtr)GCHandle.Alloc(launcher)).ToInt32();
		return h;
	}

	internal static bool aaa() {
		return AppDomain.CurrentDomain.IsDefaultAppDomain();
	}

	/// <summary>
	/// The native startup is this module's to run while no DllMain reason has been recorded.
	/// </summary>
	internal static bool aab() {
		return __native_dllmain_reason == uint.MaxValue;
	}

	/// <summary>
	/// Initializes the default domain: runs the native startup with the module's exit list when it
	/// is this module's to run and has not run yet.
	/// </summary>
	internal static void aad() {
		if (aab() && !yi && __native_startup_state == __enative_startup_state.__uninitialized)
		{
			__native_startup_state = __enative_startup_state.__initializing;
			if (_initatexit_m() == 0)
			{
				throw new InvalidOperationException("The exit list of the module could not be set up.");
			}
			__native_startup_state = __enative_startup_state.__initialized;
			ym = true;
			yi = true;
		}
		yg = true;
	}

	/// <summary>
	/// The module's managed startup: the default domain when it still needs it, the app-domain exit
	/// list and the unload events; then the domain counts as initialized.
	/// </summary>
	internal static unsafe void aar(LanguageSupport* h) {
		if (IsInitializationNeeded())
		{
			InitDefaultDomain(h);
		}
		_initatexit_app_domain();
		RegisterUnloadEvents(h);
		domainInitialized = 1;
	}

	/// <summary>
	/// The last initialization is gone: the module's exit list and the native exit run as at
	/// process exit.
	/// </summary>
	internal static unsafe void aau() {
		OnProcessExit(null);
	}

	internal static unsafe void abf(object obj) {
		lockHandle = ((IntPtr)GCHandle.Alloc(obj)).ToPointer();
	}

	/// <summary>
	/// The lock object, or null while there is none.
	/// </summary>
	internal static object abg() {
		ValueType handle = GetLockHandle();
		if (handle == null)
		{
			return null;
		}
		return ((GCHandle)handle).Target;
	}

	internal static unsafe void abh() {
		GCHandle.FromIntPtr(new IntPtr(lockHandle)).Free();
		lockHandle = null;
	}

	internal static unsafe void _app_exit_callback() {
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
	}

	internal static unsafe void _exit_callback() {
		RunExitList(ref yt, ref yu);
	}

	/// <summary>
	/// Calls the entries of an exit list, the last added first, then frees the list and drops the
	/// lock reference its setup took. The bounds and the entries are encoded; a list never set up
	/// is left alone.
	/// </summary>
	private static unsafe void RunExitList(ref delegate*<void>* begin, ref delegate*<void>* end) {
		if (begin == null)
		{
			return;
		}
		delegate*<void>* first = (delegate*<void>*)_decode_pointer(begin);
		delegate*<void>* last = (delegate*<void>*)_decode_pointer(end);
		while (--last >= first)
		{
			delegate*<void> function = (delegate*<void>)_decode_pointer((void*)*last);
			if (function != null)
			{
				function();
			}
		}
		Marshal.FreeHGlobal(new IntPtr(first));
		begin = null;
		end = null;
		ReleaseLockRef();
	}
}

/// <summary>
/// The native object behind the Wrapper functions: its first int holds the GCHandle of its Launcher.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct Wrapper
{
}

/// <summary>
/// A GCHandle kept in native memory, in the first int; FreeGcRoot frees it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct cy
{
}

/// <summary>
/// The message of the startup step that runs: a GCHandle to its text at the start.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ea
{
}

/// <summary>
/// The state of the module startup; its message (ea) comes first.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct LanguageSupport
{
}

/// <summary>
/// The keyboard hook of the native half: two ints, the hook at offset 8 and a block at 16.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct KeyboardFilter
{
}

/// <summary>
/// A type of this module; its Module gives the module handle.
/// </summary>
internal class ThisModule
{
}

/// <summary>
/// How far the native startup of the module has come.
/// </summary>
internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

/// <summary>
/// A vector of the simulator's API (opaque).
/// </summary>
internal struct VECTOR3
{
}

/// <summary>
/// A vessel of the simulator (opaque).
/// </summary>
internal struct VESSEL
{
}

/// <summary>
/// A vessel's state description of the simulator (opaque).
/// </summary>
internal struct VESSELSTATUS2
{
}

/// <summary>
/// A data record of the native half (opaque).
/// </summary>
internal struct datainfo
{
}

/// <summary>
/// A hash table of the native half (opaque).
/// </summary>
internal struct CHashTable
{
}

/// <summary>
/// An entry of a CHashTable (opaque).
/// </summary>
internal struct CHashData
{
}

/// <summary>
/// A Win32 window (opaque).
/// </summary>
internal struct HWND__
{
}

/// <summary>
/// A Win32 hook (opaque).
/// </summary>
internal struct HHOOK__
{
}

/// <summary>
/// A Win32 critical section (opaque).
/// </summary>
internal struct _RTL_CRITICAL_SECTION
{
}

/// <summary>
/// The Win32 exception record and context of an exception (opaque).
/// </summary>
internal struct _EXCEPTION_POINTERS
{
}

namespace b
{
	/// <summary>
	/// Progress of a module startup step.
	/// </summary>
	internal class Progress
	{
		internal enum State
		{
			_Uninitialized
		}
	}
}

namespace std
{
	/// <summary>
	/// A string of the C++ standard library (opaque).
	/// </summary>
	internal struct cs
	{
	}

	/// <summary>
	/// An exception of the C++ standard library (opaque).
	/// </summary>
	internal struct exception
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct ct
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct cu
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct cv
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct cw
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct cx
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct cz
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct db
	{
	}

	/// <summary>
	/// A container of the C++ standard library (opaque).
	/// </summary>
	internal struct dc
	{
	}

	/// <summary>
	/// A container of the C++ standard library with its iterators (opaque).
	/// </summary>
	internal struct da
	{
		internal struct iterator
		{
		}

		internal struct const_iterator
		{
		}
	}
}
