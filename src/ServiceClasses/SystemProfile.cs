/*
 * Builds a snapshot of the host and application when constructed: framework versions found in the
 * local-machine registry, the executing assembly's version, culture name, OS version and platform,
 * a path-plus-size fingerprint of the executable, and a LicenseChecker's data. Registry names and
 * separators are decrypted at runtime through UtilityHelpers.DecryptString.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.IO;
using Microsoft.Win32;

namespace Player.ServiceClasses {
	public class SystemProfile {
		public static App CurrentApp {
			get { return (App)Application.Current; }
		}

		/// <summary>
		/// Each subkey is probed three times (itself and two nested children), so one version can
		/// turn up more than once. Duplicates are dropped in AddFrameworkVersion.
		/// </summary>
		private static Collection<Version> GetInstalledFrameworkVersions() {
			var versions = new Collection<Version>();
			var frameworkKey = Registry.LocalMachine.OpenSubKey(UtilityHelpers.DecryptString("edyvjph/qpoqSDIWIBSr+umr97lHAaFY51oFd9cJDBgGP3rVoO9UqLal0qJ6nBxR"));
			if (frameworkKey != null) {
				var subKeyNames = frameworkKey.GetSubKeyNames();
				foreach (var subKeyName in subKeyNames) {
					AddFrameworkVersion(frameworkKey.OpenSubKey(subKeyName), subKeyName, versions);
					AddFrameworkVersion(frameworkKey.OpenSubKey(subKeyName).OpenSubKey(UtilityHelpers.DecryptString("RJ3kviqlXRg=")), subKeyName, versions);
					AddFrameworkVersion(frameworkKey.OpenSubKey(subKeyName).OpenSubKey(UtilityHelpers.DecryptString("mf+Un7qhBmg=")), subKeyName, versions);
				}
			}
			return versions;
		}

		private static void AddFrameworkVersion(RegistryKey versionKey, string versionName, Collection<Version> versions) {
			if (versionKey != null) {
				var installed = Convert.ToString(versionKey.GetValue(UtilityHelpers.DecryptString("VUkqZ3Y76ec=")));
				// Any key whose flag value is not exactly "1" is skipped. That includes a missing
				// value, which Convert.ToString turns into an empty string.
				if (installed == "1") {
					var versionText = Convert.ToString(versionKey.GetValue(UtilityHelpers.DecryptString("6ENwXfzvmuU=")));
					if (string.IsNullOrEmpty(versionText)) {
						// With no version value, the key's own name is used, minus a leading "v":
						// "v4.0" becomes "4.0".
						if (versionName.StartsWith("v")) versionText = versionName.Substring(1); else versionText = versionName;
					}
					var version = new Version(versionText);
					// Version compares by value, so the same number met again under a nested key
					// is not added twice.
					if (!versions.Contains(version))
						versions.Add(version);
				}
			}
		}

		public string OsDescription = "";
		public string AppVersion = "";
		public ObservableCollection<string> FrameworkVersions = new ObservableCollection<string>();
		public string MachineId = "";
		public string CultureName = "";
		public string ExecutableFingerprint = "";
		public string exceptionData = "";
		public SystemProfile() {
			var versions = GetInstalledFrameworkVersions();
			foreach (var version in versions)
				FrameworkVersions.Add(version.ToString());
			AppVersion = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version.ToString();
			CultureName = CultureInfo.CurrentCulture.Name;
			var osVersion = Environment.OSVersion;
			OsDescription = (osVersion.VersionString + UtilityHelpers.DecryptString("+TcnljtPa6b9F7nvyPNkfQ==") + osVersion.Platform);
			// The fingerprint stays empty when the file is missing or when building it throws.
			if (File.Exists(CurrentApp.ExecutablePath)) {
				try {
					ExecutableFingerprint = CurrentApp.ExecutablePath + UtilityHelpers.DecryptString("J1KtX8Oo1Y4=");
					ExecutableFingerprint += UtilityHelpers.getFileSize(CurrentApp.ExecutablePath);
				} catch (Exception) {
					ExecutableFingerprint = "";
				}
			}
			var licenseChecker = new LicenseChecker();
			MachineId = licenseChecker.licenseData;
		}
	}
}
