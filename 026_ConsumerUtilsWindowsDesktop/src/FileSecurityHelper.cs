/*
 * Adds an access rule for a named account to a directory's security settings. The account is
 * resolved to a SID first, and nothing is written when an existing rule already covers the same
 * rights, type and inheritance.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Consumer.Utils.WindowsDesktop
{
    public class FileSecurityHelper
    {
        public static void AddAllowModifyToIisUsers(string fileName)
        {
            // IUSR and the local IIS_IUSRS group each receive Modify; the .\ prefix names the
            // group on the local machine.
            AddFileSecurity(fileName, "IUSR", FileSystemRights.Modify, AccessControlType.Allow);
            AddFileSecurity(fileName, @".\IIS_IUSRS", FileSystemRights.Modify, AccessControlType.Allow);
        }

        public static void AddFileSecurity(string fileName, string account,
                FileSystemRights rights, AccessControlType controlType)
        {
            // Translate throws IdentityNotMappedException when the account does not exist, before
            // the folder is read or changed.
            var sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));

            var info = new System.IO.DirectoryInfo(fileName);

            var seguranca = info.GetAccessControl();

            // Container and object inheritance make subfolders and files receive the rule as well.
            var heranca = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            if (PossuiRegra(seguranca, sid, rights, controlType, heranca))
                return;

            seguranca.AddAccessRule(new FileSystemAccessRule(sid, rights, heranca, PropagationFlags.None, controlType));
            info.SetAccessControl(seguranca);
        }

        /// <summary>
        /// Verifica se já existe uma regra cobrindo exatamente os direitos pedidos, antes de incluir mais uma.
        /// Sem isso, reexecutar o setup grava a regra de novo a cada vez.
        /// </summary>
        private static bool PossuiRegra(DirectorySecurity seguranca, SecurityIdentifier sid,
            FileSystemRights rights, AccessControlType controlType, InheritanceFlags inheritance)
        {
            // Explicit and inherited rules both count. A match only needs to contain the requested
            // bits, so an existing FullControl rule for the same SID satisfies a Modify request.
            var regras = seguranca.GetAccessRules(true, true, typeof(SecurityIdentifier));
            foreach (FileSystemAccessRule regra in regras)
            {
                if (regra.IdentityReference != sid)
                    continue;
                if (regra.AccessControlType != controlType)
                    continue;
                if ((regra.FileSystemRights & rights) != rights)
                    continue;
                if ((regra.InheritanceFlags & inheritance) != inheritance)
                    continue;
                return true;
            }
            return false;
        }
    }
}
