/*
 * Grants a Windows account a user right (for example SeServiceLogonRight) through the Local
 * Security Authority: the account's SID from LookupAccountName, then LsaAddAccountRights on the
 * local policy that the constructor opens and Dispose closes. Failures throw Win32Exception.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace AldeVia.Monitor.Helpers;

public sealed class LsaWrapper : IDisposable
{
    /// <summary>
    /// These are the access rights asked for when the policy is opened: creating accounts and
    /// looking up names.
    /// </summary>
    private const uint POLICY_CREATE_ACCOUNT = 0x00000010;
    private const uint POLICY_LOOKUP_NAMES = 0x00000800;
    private const int ERROR_INSUFFICIENT_BUFFER = 122;

    /// <summary>
    /// This mirrors the native string that LSA takes. Length and MaximumLength count bytes, not
    /// characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct LSA_UNICODE_STRING
    {
        public ushort Length;
        public ushort MaximumLength;
        public IntPtr Buffer;
    }

    /// <summary>
    /// Only Length is set; every other member stays zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct LSA_OBJECT_ATTRIBUTES
    {
        public int Length;
        public IntPtr RootDirectory;
        public IntPtr ObjectName;
        public uint Attributes;
        public IntPtr SecurityDescriptor;
        public IntPtr SecurityQualityOfService;
    }

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error read why the lookup failed.
    /// </summary>
    [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref uint cbSid, StringBuilder referencedDomainName, ref uint cchReferencedDomainName, out int peUse);

    /// <summary>
    /// The Lsa functions return an NTSTATUS, where 0 means success. Check turns any other value
    /// into a Win32Exception.
    /// </summary>
    [DllImport("advapi32.dll")]
    private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

    [DllImport("advapi32.dll")]
    private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, uint countOfRights);

    [DllImport("advapi32.dll")]
    private static extern uint LsaClose(IntPtr objectHandle);

    [DllImport("advapi32.dll")]
    private static extern int LsaNtStatusToWinError(uint status);

    /// <summary>
    /// This instance owns the handle. It is zero once Dispose has closed it.
    /// </summary>
    private IntPtr _policyHandle;

    public LsaWrapper()
    {
        var objectAttributes = new LSA_OBJECT_ATTRIBUTES { Length = Marshal.SizeOf<LSA_OBJECT_ATTRIBUTES>() };
        // A zero system name opens the local computer's policy. A failed open throws from the
        // constructor, so no instance ever holds a failed handle.
        Check(LsaOpenPolicy(IntPtr.Zero, ref objectAttributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out _policyHandle));
    }

    public void AddPrivileges(string account, string right)
    {
        var sid = GetSid(account);
        var rights = new[]
        {
            new LSA_UNICODE_STRING
            {
                // Length excludes the terminating null and MaximumLength includes it. For example,
                // "SeServiceLogonRight" has 19 characters, giving 38 and 40.
                Length = (ushort)(right.Length * sizeof(char)),
                MaximumLength = (ushort)((right.Length + 1) * sizeof(char)),
                Buffer = Marshal.StringToHGlobalUni(right)
            }
        };

        try
        {
            Check(LsaAddAccountRights(_policyHandle, sid, rights, 1));
        }
        finally
        {
            // The unmanaged copy of the right is freed whether LsaAddAccountRights succeeds or
            // throws.
            Marshal.FreeHGlobal(rights[0].Buffer);
        }
    }

    private static byte[] GetSid(string account)
    {
        uint sidSize = 0, domainSize = 0;
        // This first call passes no buffers, only to learn their sizes, so it is expected to fail
        // with ERROR_INSUFFICIENT_BUFFER. Any other error, such as an unknown account, is thrown.
        LookupAccountName(null, account, null, ref sidSize, null, ref domainSize, out _);
        var error = Marshal.GetLastWin32Error();
        if (error != ERROR_INSUFFICIENT_BUFFER)
        {
            throw new Win32Exception(error);
        }

        var sid = new byte[sidSize];
        // The domain buffer is sized by the first call because the lookup fills it, though its
        // value is not used.
        var domain = new StringBuilder((int)domainSize);
        if (!LookupAccountName(null, account, sid, ref sidSize, domain, ref domainSize, out _))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return sid;
    }

    private static void Check(uint ntStatus)
    {
        if (ntStatus != 0)
        {
            throw new Win32Exception(LsaNtStatusToWinError(ntStatus));
        }
    }

    public void Dispose()
    {
        // The guard and the zeroing make a second Dispose do nothing.
        if (_policyHandle != IntPtr.Zero)
        {
            LsaClose(_policyHandle);
            _policyHandle = IntPtr.Zero;
        }
    }
}
