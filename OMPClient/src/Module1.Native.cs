/*
 * Holds the per-application-domain startup and shutdown code of a mixed native and managed module,
 * the native imports that this module and the rest of the client call, and thin forwarders from
 * native wrapper structs into managed Launcher objects. Initialize raises yj inside a constrained
 * region and then runs aar. If that fails, Cleanup lowers yj again, and both Cleanup and
 * OnDomainUnload call aau only when yj reaches zero. A GCHandle in the first word of a
 * LanguageSupport struct holds a failure message, which each setup step overwrites before it runs,
 * so the text reported with an exception names the step that was in progress. A reference-counted
 * lock object, created through abf and released through abh, must exist before either exit list is
 * allocated, and both lists keep their pointers in encoded form.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using b;
using Orbiter.Multiplayer.Client;

internal partial class Module1
{
	/// <summary>
	/// Fields marked FixedAddressValueType keep one address for their lifetime, so native code can
	/// hold pointers to them. OnDomainUnload flips this one from 0 to 1 with Interlocked.Exchange,
	/// so only the first unload event that gets past its guard does the exit work.
	/// ResetDomainUnloadDone sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainUnloadDone;

	/// <summary>
	/// In this file the Progress.State fields are only written by the Reset methods below, which
	/// put them back to _Uninitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State firstInitState;

	/// <summary>
	/// Cleared by ResetInitFlag; nothing else in this file reads or writes it.
	/// </summary>
	[FixedAddressValueType]
	internal static bool initFlag;

	[FixedAddressValueType]
	internal static Progress.State secondInitState;

	/// <summary>
	/// While this is 0, OnDomainUnload returns without running any exit callback, even if unload
	/// events arrive.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainInitialized;

	[FixedAddressValueType]
	internal static Progress.State thirdInitState;

	[FixedAddressValueType]
	internal static Progress.State fourthInitState;

	/// <summary>
	/// Set to 32 by _initatexit_app_domain, next to a freshly allocated 128-byte block, which gives
	/// four bytes per slot.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Holds the start of the app-domain exit list as returned by _encode_pointer, so it has to go
	/// through _decode_pointer before it is dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Set equal to the begin pointer when the list is created, so right after setup the span
	/// between begin and end holds nothing.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// GetLockHandle turns a non-null value here into a boxed GCHandle. AddLockRef sets it to null
	/// just before it calls abf with a new lock object.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Raised by AddLockRef and lowered by ReleaseLockRef. When ReleaseLockRef brings it to zero,
	/// abh is called.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// Allocates A_0 bytes through msvcrt. It pairs with delete below, which DestroyKeyboardFilter
	/// uses to free the pointer it reads from its struct.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern unsafe void* @new(uint A_0);

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern uint GetCurrentThreadId();

	/// <summary>
	/// Passes a hook event to the next hook in the chain. The wParam and lParam slots are declared
	/// as 32-bit uint and int, matching the 32-bit handle reads elsewhere in this file.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public static extern unsafe int CallNextHookEx(HHOOK__* A_0, int A_1, uint A_2, int A_3);

	/// <summary>
	/// Frees native memory through msvcrt. DestroyKeyboardFilter calls it once per filter, and only
	/// while that filter is the one stored in es.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void delete(void* A_0);

	/// <summary>
	/// Removes a hook installed with SetWindowsHookEx. DestroyKeyboardFilter passes the hook handle
	/// it reads at offset 8 of the filter.
	/// </summary>
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int UnhookWindowsHookEx(HHOOK__* A_0);

	/// <summary>
	/// This declaration has no DllImport attribute, so no library is named for it, nor for the
	/// later declarations of the same form. As standard C strpbrk, it returns a pointer to the
	/// first character of A_0 that occurs anywhere in A_1, or null if none does.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe sbyte* strpbrk(sbyte* A_0, sbyte* A_1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SendMessage(HWND__* A_0, uint A_1, uint A_2, int A_3);

	/// <summary>
	/// Builds a VECTOR3 by value from three doubles. The vector helpers below take their operands
	/// by pointer instead.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern VECTOR3 _V(double A_0, double A_1, double A_2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe VECTOR3 abq(VECTOR3* A_0, VECTOR3* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe VECTOR3* abr(VECTOR3* A_0, VECTOR3* A_1);

	/// <summary>
	/// dotp, crossp and length only read the vectors they are passed. normalise returns void, so
	/// its result can only be written back into the vector it receives.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe double dotp(VECTOR3* A_0, VECTOR3* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe VECTOR3 crossp(VECTOR3* A_0, VECTOR3* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe double length(VECTOR3* A_0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe void normalise(VECTOR3* A_0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe datainfo* abs(datainfo* A_0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void abt(datainfo* A_0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void OpenDlgClbk(void* A_0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void CloseDlg();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void tlogging(int A_0, sbyte* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern void statusdisplay();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double get_global_timestamp();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern double get_clock_acceleration(double A_0, double A_1, double A_2, double A_3);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe std.cz* abu(std.ct* A_0, uint* A_1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int* abv(std.cu* A_0, uint* A_1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe double* abw(std.cv* A_0, uint* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe VESSELSTATUS2* abx(std.cw* A_0, void** A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe std.da.iterator* aby(std.da* A_0, std.da.iterator* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe uint abz(std.da* A_0, void** A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe std.da.iterator* aca(std.da* A_0, std.da.iterator* A_1, void** A_2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe int* acb(std.cx* A_0, VESSEL** A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe void acc(std.db* A_0);

	/// <summary>
	/// A return value marshalled as UnmanagedType.U1 reads a one-byte native bool. Without it the
	/// default marshalling would read four bytes. The other U1 attributes in this file follow the
	/// same rule.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool acd(std.da.const_iterator* A_0, std.da.const_iterator* A_1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe std.dc* ace(std.dc* A_0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe int* acf(std.cz* A_0, std.dc* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe void* acg(CHashTable* A_0, sbyte* A_1, void* A_2);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* ach(CHashTable* A_0, sbyte* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe void* aci(CHashTable* A_0, sbyte* A_1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe CHashData* acj(CHashTable* A_0, uint A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe uint ack(CHashTable* A_0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* oapiCreateAnnotation([MarshalAs(UnmanagedType.U1)] bool A_0, double A_1, VECTOR3* A_2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe VESSEL* oapiGetVesselInterface(void* A_0);

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void oapiGetGlobalPos(void* A_0, VECTOR3* A_1);

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void oapiCameraGlobalPos(VECTOR3* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* oapiGetVesselByIndex(int A_0);

	/// <summary>
	/// Parses a dotted-decimal IPv4 string into an address in network byte order. If the string
	/// cannot be parsed, it returns an all-ones value rather than throwing.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("ws2_32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint inet_addr(sbyte* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void oapiAnnotationSetText(void* A_0, sbyte* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool oapiCameraInternal();

	/// <summary>
	/// Each call must be matched by LeaveCriticalSection on the same thread and the same critical
	/// section, or other threads entering it will block.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe HWND__* SetParent(HWND__* A_0, HWND__* A_1);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int acl(VESSEL* A_0);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int acm(VESSEL* A_0, int A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe int acn(VESSEL* A_0, int A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe int aco(VESSEL* A_0, int A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern unsafe void acp(void* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void oapiSetTimeAcceleration(double A_0);

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double oapiCameraAperture();

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void oapiAnnotationSetPos(void* A_0, double A_1, double A_2, double A_3, double A_4);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* A_0);

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool oapiIsVessel(void* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* oapiCreateVesselEx(sbyte* A_0, sbyte* A_1, void* A_2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void oapiAnnotationSetSize(void* A_0, double A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern double oapiGetSimMJD();

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void oapiCameraGlobalDir(VECTOR3* A_0);

	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int ShowWindow(HWND__* A_0, int A_1);

	/// <summary>
	/// A nonzero A_1 makes the sleep alertable, so a queued APC or I/O completion routine can end
	/// it before A_0 milliseconds have passed.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public static extern uint SleepEx(uint A_0, int A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetEvent(void* A_0);

	/// <summary>
	/// Writes the text of A_0 in radix A_2 into the caller's buffer A_1 and returns that same
	/// pointer. The buffer must be large enough for the digits, the sign and the terminating zero.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern unsafe sbyte* itoa(int A_0, sbyte* A_1, int A_2);

	/// <summary>
	/// Waits up to A_1 milliseconds for the handle to be signalled. uint.MaxValue waits without a
	/// time limit.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint WaitForSingleObject(void* A_0, uint A_1);

	/// <summary>
	/// ThisCall imports pass their VESSEL* first argument as the object pointer of a native member
	/// function, so it must point to a live vessel interface.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe void* acq(VESSEL* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* acr(VESSEL* A_0);

	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* acs(VESSEL* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe double act(VESSEL* A_0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void acu(VESSEL* A_0, VECTOR3* A_1, VECTOR3* A_2, VECTOR3* A_3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void acv(VESSEL* A_0, void* A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe double acw(VESSEL* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool acx(VESSEL* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool acy(VESSEL* A_0, VECTOR3* A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe void* acz(VESSEL* A_0, double A_1, double A_2, double A_3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* ada(VESSEL* A_0, VECTOR3* A_1, VECTOR3* A_2, double A_3, void* A_4, double A_5, double A_6, double A_7);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe uint adb(VESSEL* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe void* adc(VESSEL* A_0, uint A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe void ade(VESSEL* A_0, void* A_1, VECTOR3* A_2);

	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void adf(VESSEL* A_0, void* A_1, double A_2);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe double adg(VESSEL* A_0, void* A_1);

	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void adh(VESSEL* A_0, void* A_1, double A_2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe void adi(VESSEL* A_0, VECTOR3* A_1, VECTOR3* A_2);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("orbiter", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void adj(VESSEL* A_0, VECTOR3* A_1, VECTOR3* A_2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool oapiDelAnnotation(void* A_0);

	/// <summary>
	/// Lowercases the string in place and returns the same pointer, so the buffer must be writable.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* _strlwr(sbyte* A_0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public static extern unsafe int SetWindowTextA(HWND__* A_0, sbyte* A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern unsafe void oapiAnnotationSetColour(void* A_0, VECTOR3* A_1);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern unsafe void* adk(uint A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	public static extern unsafe int EnableWindow(HWND__* A_0, int A_1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern double oapiGetTimeAcceleration();

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe sbyte* oapiDebugString();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern unsafe bool oapiDeleteVessel(void* A_0, void* A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("user32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetWindowThreadProcessId(HWND__* A_0, uint* A_1);

	[DllImport("orbiter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* oapiGetFocusObject();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern unsafe void* _getFiberPtrId();

	/// <summary>
	/// Ends the process with the CRT runtime error identified by A_0, and does not return.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void _amsg_exit(int A_0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	public static extern void __security_init_cookie();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint A_0);

	/// <summary>
	/// Initialize passes the current message text from the LanguageSupport handle, together with
	/// the caught exception, or null when the thrown object was not an Exception.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void adl(string A_0, Exception A_1);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void adl(string A_0);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void adm();

	/// <summary>
	/// Cleanup passes the exception that caused the cleanup together with any exception that the
	/// cleanup itself raised, so neither is lost.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void adn(Exception A_0, Exception A_1);

	/// <summary>
	/// RegisterUnloadEvents passes an EventHandler bound to OnDomainUnload here.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	public static extern void ado(EventHandler A_0);

	/// <summary>
	/// Runs CRT exit-time cleanup without ending the process. OnProcessExit calls it only while ym
	/// is set, then clears ym, so the cleanup runs once per startup.
	/// </summary>
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _cexit();

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* A_0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe std.cs* adq(std.cs* A_0, std.cs* A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	public static extern unsafe void adr(std.cs* A_0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe sbyte* ads(std.cs* A_0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe std.exception* adt(std.exception* A_0, std.exception* A_1);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void adu(std.exception* A_0);

	/// <summary>
	/// Both exit-list setups store the block address only in this encoded form, so any reader has
	/// to apply _decode_pointer to get a usable address.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* _encode_pointer(void* A_0);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _decode_pointer(void* A_0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void* _encoded_null();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void terminate();

	/// <summary>
	/// Tears down a keyboard filter, but only when h is the filter currently stored in es. Any
	/// other pointer is ignored, so a stale or foreign filter cannot unhook the active one.
	/// </summary>
	internal static unsafe void DestroyKeyboardFilter(KeyboardFilter* h) {
		if ((nint)es == (nint)h)
		{
			// The hook handle sits at offset 8 and a native allocation at offset 16. Both must be
			// released before the leading fields are zeroed, because zeroing loses nothing they
			// need but does come after their use.
			UnhookWindowsHookEx(*(HHOOK__**)((nint)h + 8));
			delete(*(void**)((nint)h + 16));
			*(int*)h = 0;
			*(int*)((nint)h + 4) = 0;
			// Once es is null, the guard above fails for every h, so a repeated call with the same
			// filter does nothing.
			es = null;
		}
	}

	/// <summary>
	/// Reads the same offset-8 field that DestroyKeyboardFilter unhooks. Unlike that method, it
	/// does not compare h with es.
	/// </summary>
	internal static unsafe HHOOK__* GetKeyboardHook(KeyboardFilter* h) {
		return *(HHOOK__**)((nint)h + 8);
	}

	/// <summary>
	/// Treats the first 32 bits of h as a GCHandle value and calls Start on the Launcher that the
	/// handle targets. Every Wrapper forwarder below works the same way, so the handle must still
	/// be allocated and must target a Launcher, or the conversion, the cast or the call throws.
	/// </summary>
	internal static unsafe void WrapperStart(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Start();
	}

	internal static unsafe void WrapperStop(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Stop();
	}

	internal static unsafe void WrapperUpdate(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Update();
	}

	internal static unsafe void WrapperPropagate(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Propagate();
	}

	/// <summary>
	/// The raw sbyte* is handed to Launcher.Add unchanged, so the caller keeps ownership of the
	/// native string.
	/// </summary>
	internal static unsafe void WrapperAdd(Wrapper* h, sbyte* message) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Add(message);
	}

	internal static unsafe void WrapperUp(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Up();
	}

	internal static unsafe void WrapperDown(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Down();
	}

	/// <summary>
	/// The flag selects the clock. For example, compensated set to true returns Launcher.Now, while
	/// false returns Launcher.NowLocal. Both reads go through the same handle.
	/// </summary>
	internal static unsafe double WrapperNow(Wrapper* h, [MarshalAs(UnmanagedType.U1)] bool compensated) {
		if (compensated)
		{
			return ((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Now;
		}
		return ((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).NowLocal;
	}

	internal static unsafe void WrapperGenerateSNTPLog(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).GenerateSNTPLog();
	}

	/// <summary>
	/// The Launcher's bool result is marshalled as one byte for the native caller.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool WrapperCheckSNTPServer(Wrapper* h) {
		return ((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).CheckSNTPServer();
	}

	internal static unsafe void WrapperSaveConfig(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).SaveConfig();
	}

	internal static unsafe void WrapperLog(Wrapper* h, int level, sbyte* message) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Log(level, message);
	}

	internal static unsafe void WrapperAnalyse(Wrapper* h) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).Analyse();
	}

	/// <summary>
	/// Passes the four timestamps to Launcher.PTPSample in the order received, t1 through t4, with
	/// no conversion.
	/// </summary>
	internal static unsafe void WrapperPTPSample(Wrapper* h, double t1, double t2, double t3, double t4) {
		((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).PTPSample(t1, t2, t3, t4);
	}

	/// <summary>
	/// Returns the Launcher's comparison result unchanged. Its sign convention is whatever
	/// CompareVersions defines.
	/// </summary>
	internal static unsafe int WrapperCompareVersions(Wrapper* h, sbyte* v1, sbyte* v2) {
		return ((Launcher)((GCHandle)new IntPtr(*(int*)h)).Target).CompareVersions(v1, v2);
	}

	internal static void PostStep(double SimT, double SimDT, double mjd) {
	}

	/// <summary>
	/// Frees the GCHandle whose value is in the first 32 bits of h and writes 0 there. Converting a
	/// zero IntPtr to GCHandle throws InvalidOperationException, so this may run only once per
	/// allocated handle.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void FreeGcRoot(cy* h) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)h);
		handle.Free();
		*(int*)h = 0;
	}

	/// <summary>
	/// Worked through the branches: a dllmain reason of uint.MaxValue returns true at once.
	/// Otherwise a vcclrit reason other than uint.MaxValue returns true. Otherwise the result is
	/// false only when the dllmain reason is 0 or 1. For example, a dllmain reason of 2 with a
	/// vcclrit reason of uint.MaxValue returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeToInitialize() {
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1 && __native_dllmain_reason != 0;
	}

	internal static unsafe int KeepAliveCallback(void* cookie) {
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True in two cases: when aaa holds and yg is false, or when aab holds, yi is false and the
	/// native startup state is still __uninitialized. OnProcessExit clears yg and yi, and may reset
	/// that state, which lets this report true again.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitializationNeeded() {
		return (aaa() && !yg) || (aab() && !yi && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	/// <summary>
	/// Puts domainInitialized back to 0, the value at which OnDomainUnload skips its exit work.
	/// </summary>
	internal static void ResetDomainInitialized() {
		domainInitialized = 0;
	}

	internal static void ResetDomainUnloadDone() {
		domainUnloadDone = 0;
	}

	internal static void ResetInitFlag() {
		initFlag = false;
	}

	/// <summary>
	/// These Reset methods each write _Uninitialized back into one Progress.State field and touch
	/// nothing else.
	/// </summary>
	internal static void ResetThirdInitState() {
		thirdInitState = Progress.State._Uninitialized;
	}

	internal static void ResetSecondInitState() {
		secondInitState = Progress.State._Uninitialized;
	}

	internal static void ResetFourthInitState() {
		fourthInitState = Progress.State._Uninitialized;
	}

	internal static void ResetFirstInitState() {
		firstInitState = Progress.State._Uninitialized;
	}

	/// <summary>
	/// Records the failure text before calling aad, so if aad throws, the message read in
	/// Initialize's catch names this step.
	/// </summary>
	internal static unsafe void InitDefaultDomain(LanguageSupport* h) {
		SetMessage((ea*)h, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		aad();
	}

	/// <summary>
	/// The message is set first so a failure while registering is reported with this text. After
	/// registration, ado receives a handler that routes domain unload to OnDomainUnload.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(LanguageSupport* h) {
		SetMessage((ea*)h, "The C++ module failed to load during registration for the unload events.\n");
		ado(new EventHandler(OnDomainUnload));
	}

	/// <summary>
	/// Cleanup calls this wrapper, while OnDomainUnload calls _app_exit_callback directly. Both
	/// routes run the same callback.
	/// </summary>
	internal static void RunAppExitCallback() {
		_app_exit_callback();
	}

	/// <summary>
	/// The steps run in a fixed order. _exit_callback runs first, then yg is cleared. _cexit and
	/// the reset of the startup state happen only while ym is set. yi is cleared last, and 0 is
	/// returned in every case.
	/// </summary>
	internal static unsafe int OnProcessExit(void* cookie) {
		_exit_callback();
		yg = false;
		if (ym)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			ym = false;
		}
		yi = false;
		return 0;
	}

	/// <summary>
	/// It is prepared ahead of time and marked not to corrupt state, so the unload path can run
	/// during domain teardown. If two unload events arrive, the first Exchange returns 0 and does
	/// the work, while the second sees 1 and returns.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnDomainUnload(object source, EventArgs arguments) {
		if (domainInitialized != 0 && Interlocked.Exchange(ref domainUnloadDone, 1) == 0)
		{
			// last is captured from the decrement before the callback runs, so aau is called only
			// by the caller whose decrement took yj to zero. For example, if yj is 2, the first
			// unload leaves it at 1 and skips aau.
			bool last = Interlocked.Decrement(ref yj) == 0;
			_app_exit_callback();
			if (last)
			{
				aau();
			}
		}
	}

	/// <summary>
	/// Undoes the increment that Initialize made to yj, runs the app exit callback, and calls aau
	/// when the count reaches zero. Initialize calls it only after that increment succeeded.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static unsafe void Cleanup(LanguageSupport* h, Exception innerException) {
		try
		{
			bool last = Interlocked.Decrement(ref yj) == 0;
			RunAppExitCallback();
			if (last)
			{
				aau();
			}
		}
		catch (Exception ex)
		{
			// Any failure during cleanup is reported to adn together with the exception that
			// caused the cleanup. A non-Exception throw is passed as null.
			adn(innerException, ex);
		}
		catch
		{
			adn(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static unsafe void Initialize(LanguageSupport* h) {
		// The counted flag tells the catch blocks whether yj was raised. Without it, a failure
		// before the increment would make Cleanup lower a count it never raised.
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetMessage((ea*)h, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment sits in the finally of an empty try inside a constrained region
			// because the runtime does not interrupt a finally with a thread abort. So the count
			// change and counted = true happen together or not at all.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref yj);
				counted = true;
			}
			// aar runs only after yj has been counted, so any exception it throws is always
			// followed by Cleanup.
			aar(h);
		}
		catch (Exception ex)
		{
			if (counted)
			{
				Cleanup(h, ex);
			}
			// adl runs after Cleanup, with whatever message was stored last, so the reported text
			// names the step in progress when the failure happened.
			adl(GetMessageText((ea*)h), ex);
		}
		catch
		{
			if (counted)
			{
				Cleanup(h, null);
			}
			adl(GetMessageText((ea*)h), null);
		}
	}

	/// <summary>
	/// Allocates the message GCHandle in the first word of h and returns h, so the struct can be
	/// used in the same expression that constructs it.
	/// </summary>
	internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* h) {
		AllocMessageHandle((ea*)h);
		return h;
	}

	/// <summary>
	/// Frees the message handle. It must run exactly once after ConstructLanguageSupport, for the
	/// reason given at FreeMessageHandle.
	/// </summary>
	internal static unsafe void DestroyLanguageSupport(LanguageSupport* h) {
		FreeMessageHandle((ea*)h);
	}

	/// <summary>
	/// GCHandle.Alloc(null) creates a normal handle with no target yet. Its pointer value is stored
	/// in the first word of h, where SetMessage and GetMessageText later read it.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe ea* AllocMessageHandle(ea* h) {
		*(void**)h = ((IntPtr)GCHandle.Alloc(null)).ToPointer();
		return h;
	}

	/// <summary>
	/// Releases the handle and zeroes the word that held it. A second call would convert a zero
	/// value and throw InvalidOperationException.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void FreeMessageHandle(ea* h) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)h);
		handle.Free();
		*(int*)h = 0;
	}

	/// <summary>
	/// Replaces the handle's target in place instead of allocating a new handle, so the word in h
	/// stays valid across every SetMessage call.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe ea* SetMessage(ea* h, string target) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)h);
		handle.Target = target;
		return h;
	}

	/// <summary>
	/// Returns null if no SetMessage has run since AllocMessageHandle, because the handle starts
	/// with a null target.
	/// </summary>
	internal static unsafe string GetMessageText(ea* h) {
		return (string)((GCHandle)new IntPtr(*(int*)h)).Target;
	}

	/// <summary>
	/// Returns null when lockHandle is null. Otherwise it rebuilds a GCHandle from the stored
	/// pointer and returns it boxed as a ValueType.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe ValueType GetLockHandle() {
		if (lockHandle != null)
		{
			return (ValueType)GCHandle.FromIntPtr(new IntPtr(lockHandle));
		}
		return null;
	}

	/// <summary>
	/// The test is whether abg returns an object. lockRefCount plays no part in it.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockCreated() {
		return abg() != null;
	}

	/// <summary>
	/// The lock object is created only when none exists yet, and the count is then reset to 0
	/// before the increment. For example, the first call yields 1 and a second call yields 2, with
	/// no new object.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe void AddLockRef() {
		if (!IsLockCreated())
		{
			object obj = new object();
			lockHandle = null;
			abf(obj);
			lockRefCount = 0;
		}
		lockRefCount++;
	}

	/// <summary>
	/// Returns false and takes no lock when no lock object exists. A caller that got true must call
	/// ExitLock on the same thread, as Monitor requires.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLock() {
		bool result = false;
		if (IsLockCreated())
		{
			Monitor.Enter(abg());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Returns false without calling Monitor.Exit when no lock object exists, so a false result
	/// means nothing was released.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ExitLock() {
		bool result = false;
		if (IsLockCreated())
		{
			Monitor.Exit(abg());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference and reports whether a lock object now exists. The exit-list setup below
	/// depends on that result.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock() {
		AddLockRef();
		return IsLockCreated();
	}

	/// <summary>
	/// abh runs only on the release that brings the count to exactly 0. For example, after two
	/// AddLockRef calls, the first release leaves 1 and the second calls abh.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLockRef() {
		lockRefCount--;
		if (lockRefCount == 0)
		{
			abh();
		}
	}

	/// <summary>
	/// Returns 1 only when the lock could be set up. If it could not, no block is allocated and 0
	/// is returned.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_m() {
		int result = 0;
		if (InitializeLock())
		{
			// 128 bytes with a recorded size of 32 gives four bytes per slot. yt and yu get the
			// same encoded pointer and ys gets 32, the same pattern the app-domain fields follow
			// below.
			IntPtr list = Marshal.AllocHGlobal(128);
			yt = (delegate*<void>*)_encode_pointer(list.ToPointer());
			yu = yt;
			ys = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Sets up the app-domain exit list: a 128-byte block whose encoded begin and end pointers are
	/// equal, and a recorded size of 32.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain() {
		if (InitializeLock())
		{
			IntPtr list = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(list.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		// Returns 1 even when InitializeLock fails and no list was allocated, unlike
		// _initatexit_m, which returns 0 in that case.
		return 1;
	}

	/// <summary>
	/// The handle comes from the module that declares ThisModule, so tokens passed to
	/// ResolveFunctionPointer are read against that module's metadata.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle() {
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The value of methodToken is reinterpreted as a metadata method token. The token is resolved
	/// in this module, and the native entry point of the method is returned as a callable function
	/// pointer.
	/// </summary>
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
		ModuleHandle moduleHandle = GetThisModuleHandle();
		// The pointer is cast to int, so only its low 32 bits are taken as the token. The token
		// must name a method in this module, or ResolveMethodHandle throws.
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
