/*
 * Tests that a manifest parsed from JSON counts as outdated when its version differs from the
 * running assembly's version, and not when it matches.
 */
using System.Reflection;
using Newtonsoft.Json;
using Player.ServiceClasses;
using Xunit;

namespace Player.Tests
{
    public class UpdateManifestTests
    {
        [Fact]
        public void ManifestIsOutdatedOnlyWhenItsVersionDiffers()
        {
            // Read from the built assembly file, so the matching manifest follows whatever version
            // is under test.
            string running = AssemblyName.GetAssemblyName(typeof(UpdateManifest).Assembly.Location).Version.ToString();

            UpdateManifest same = JsonConvert.DeserializeObject<UpdateManifest>(
                "{\"version\":\"" + running + "\",\"size\":\"1024\",\"installUrl\":\"http://localhost/setup.exe\"}");
            // Only the version is given here.
            UpdateManifest other = JsonConvert.DeserializeObject<UpdateManifest>("{\"version\":\"99.1.0.0\"}");

            Assert.False(same.IsOutdated());
            Assert.True(other.IsOutdated());
        }
    }
}
