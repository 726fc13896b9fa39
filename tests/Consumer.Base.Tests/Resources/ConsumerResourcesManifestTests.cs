/*
 * Walks every type in the assembly that holds PagamentoRes. For each type with a public static
 * ResourceManager property, it loads the invariant resource set and looks up every public static
 * string property by its name.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Consumer.Resources.Mobile.Comanda.Views.Home;
using Xunit;

namespace Consumer.Base.Tests.Resources
{
    // 020 Consumer.Resources: every Designer class finds its embedded .resources under the name
    // its ResourceManager uses, and every key the class names is in it.
    public class ConsumerResourcesManifestTests
    {
        [Fact]
        public void Every_designer_finds_its_resources_and_keys()
        {
            var assembly = typeof(PagamentoRes).Assembly;
            var manifest = assembly.GetManifestResourceNames();
            var classes = assembly.GetTypes()
                .Select(t => new { Type = t, Rm = t.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.Static) })
                .Where(x => x.Rm != null && x.Rm.PropertyType == typeof(ResourceManager)).ToList();
            // Makes sure at least one class was found, so the loop cannot pass by checking
            // nothing.
            Assert.NotEmpty(classes);
            foreach (var c in classes)
            {
                var rm = (ResourceManager)c.Rm.GetValue(null);
                Assert.Contains(rm.BaseName + ".resources", manifest);
                // tryParents is false, so each key must be present in the invariant set itself.
                var set = rm.GetResourceSet(CultureInfo.InvariantCulture, true, false);
                // The property name is the lookup key, and the assertion message names the class
                // and property that failed.
                foreach (var p in c.Type.GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(string)))
                    Assert.True(set.GetString(p.Name) != null, c.Type.Name + "." + p.Name);
            }
        }
    }
}
