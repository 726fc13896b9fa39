/*
 * Shortens a Version to its meaningful parts for display, and fills undefined Version components
 * with zero.
 */
using System;
using System.Text;

namespace CALVONO.Common.Extensions
{
    public static class VersionExtensions
    {
        public static string ObterVersaoResumida(this Version self)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append($"{self.Major}.{self.Minor}");

            if (self.Revision > 0)
            {
                sb.Append($".{self.Build}.{self.Revision}");
            }
            else if (self.Build > 0)
            {
                sb.Append($".{self.Build}");
            }

            return sb.ToString();
        }

        public static Version CriarVersaoCompleta(this Version self)
        {
            int major, minor, build, revision;

            major = self.Major;
            minor = self.Minor;
            build = self.Build;
            revision = self.Revision;

            // Version reports missing build or revision as -1, as in new Version(1, 2), and each
            // such part becomes 0, giving 1.2.0.0.
            if (major < 0)
            {
                major = 0;
            }

            if (minor < 0)
            {
                minor = 0;
            }

            if (build < 0)
            {
                build = 0;
            }

            if (revision < 0)
            {
                revision = 0;
            }

            return new System.Version(major, minor, build, revision);
        }

    }
}
