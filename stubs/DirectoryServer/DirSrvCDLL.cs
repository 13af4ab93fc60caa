// Stand-in for the directory server's native client DLL (it can't be had here): the same entry
// points, done in managed code on the session's directory. Lists are laid out in unmanaged memory
// as the native DLL gives them, and DS_FreeMemory releases them.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace DirectoryServer
{
    public class DirSrvCDLL
    {
        public enum VXD_BOOLEAN
        {
            FALSE = 0,
            TRUE = 1
        }

        public enum OperationResult : uint
        {
            DS_OPERATION_SUCCEEDED = 0,
            DS_OPERATION_FAILED = 1
        }

        public enum ItemState
        {
            Active = 0,
            Stopped = 1,
            Disabled = 2,
            Deleted = 3,
            enmDeployed = 4
        }

        public enum EventType : uint
        {
            LogError = 1
        }

        /// <summary>
        /// Object types of rights, the same numbers as the item types (KIND).
        /// </summary>
        public enum KIND : uint
        {
            KIND_UNKNOWN = 0,
            KIND_CONTEXT = 1,
            KIND_PROJECT = 2,
            KIND_USER = 4,
            KIND_USERS_CTNR = 5,
            KIND_MACHINE = 7,
            KIND_MACHINE_CTNR = 8,
            KIND_SCHEDULE = 9,
            KIND_SCHEDULE_CTNR = 10,
            KIND_SYSTEM_CONFIG_CTNR = 11,
            KIND_STORE = 12,
            KIND_QUESTIONNAIRE = 13,
            KIND_PHONE_TEMPLATE = 14,
            KIND_REPORT = 15,
            KIND_CTNR = 17
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DSC_PERM_STRUCT
        {
            public int ObjectType;
            public int ObjectSubType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string Code;
        }

        private static DirectoryServerClient Session(IntPtr _sessionHandle)
        {
            return (DirectoryServerClient)GCHandle.FromIntPtr(_sessionHandle).Target;
        }

        /// <summary>
        /// The rights of the session's user on an object: its own and its groups', given on the
        /// object or on an item above it.
        /// </summary>
        public static IntPtr DS_GetUserRightsForObject(uint _objectId, ref uint _count, IntPtr _sessionHandle)
        {
            XElement[] rights = Session(_sessionHandle).RightsOn(_objectId).ToArray();
            int size = Marshal.SizeOf(typeof(DSC_PERM_STRUCT));
            _count = (uint)rights.Length;
            if (rights.Length == 0)
            {
                return IntPtr.Zero;
            }
            IntPtr memory = Marshal.AllocHGlobal(size * rights.Length);
            for (int i = 0; i < rights.Length; i++)
            {
                DSC_PERM_STRUCT perm = new DSC_PERM_STRUCT();
                perm.ObjectType = (int?)rights[i].Attribute("ObjectType") ?? 0;
                perm.Code = (string)rights[i].Attribute("Code");
                Marshal.StructureToPtr(perm, memory + i * size, false);
            }
            return memory;
        }

        /// <summary>
        /// The object types the session's user may create: its CREATE rights on its company.
        /// </summary>
        public static IntPtr DS_GetUserCreationRights(ref uint _count, IntPtr _sessionHandle)
        {
            DirectoryServerClient session = Session(_sessionHandle);
            int[] types = session.RightsOn(session.WorkingCompanyId).Where(r => (string)r.Attribute("Code") == "CREATE").Select(r => (int?)r.Attribute("ObjectType") ?? 0).ToArray();
            _count = (uint)types.Length;
            if (types.Length == 0)
            {
                return IntPtr.Zero;
            }
            IntPtr memory = Marshal.AllocHGlobal(4 * types.Length);
            Marshal.Copy(types, 0, memory, types.Length);
            return memory;
        }

        public static uint DS_CreateCompany(string _name, IntPtr _sessionHandle)
        {
            if (!Session(_sessionHandle).IsSuperAdministrator || DirectoryStore.All.Any(e => DirectoryStore.Type(e) == (uint)ItemType.Company && string.Compare(DirectoryStore.Name(e), _name, true) == 0))
            {
                return (uint)OperationResult.DS_OPERATION_FAILED;
            }
            DirectoryStore.Add(1, (uint)ItemType.Company, _name);
            DirectoryStore.Save();
            return (uint)OperationResult.DS_OPERATION_SUCCEEDED;
        }

        public static uint DS_DeleteCompany(uint _companyId, IntPtr _sessionHandle)
        {
            XElement company = DirectoryStore.Find(_companyId);
            if (!Session(_sessionHandle).IsSuperAdministrator || company == null || DirectoryStore.Type(company) != (uint)ItemType.Company)
            {
                return (uint)OperationResult.DS_OPERATION_FAILED;
            }
            DirectoryStore.Remove(company);
            DirectoryStore.Save();
            return (uint)OperationResult.DS_OPERATION_SUCCEEDED;
        }

        public static VXD_BOOLEAN DS_IsUserAdministrator(IntPtr _sessionHandle)
        {
            return Session(_sessionHandle).IsUserAdministrator ? VXD_BOOLEAN.TRUE : VXD_BOOLEAN.FALSE;
        }

        public static VXD_BOOLEAN DS_IsUserSuperAdministrator(IntPtr _sessionHandle)
        {
            return Session(_sessionHandle).IsSuperAdministrator ? VXD_BOOLEAN.TRUE : VXD_BOOLEAN.FALSE;
        }

        public static unsafe void DS_FreeMemory(void* _memory)
        {
            Marshal.FreeHGlobal((IntPtr)_memory);
        }
    }
}
