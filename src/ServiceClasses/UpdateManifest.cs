/*
 * Holds an offered update's version, date, size and install URL as plain string properties. It
 * also compares the offered version with the running assembly's version to decide whether the
 * update applies.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Player.ServiceClasses
{
    public class UpdateManifest
    {
        private string _version;
        private string _date;
        private string _size;
        private string _installUrl;

        public string version {
            set {
                _version = value;
            }
            get {
                return _version;
            }
        }

        public string date {
            set {
                _date = value;
            }
            get {
                return _date;
            }
        }

        public string size {
            set {
                _size = value;
            }
            get {
                return _size;
            }
        }

        public bool IsOutdated() // If the offered version differs from the running one
        {
            if (version != AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version.ToString())
            {
                return true;
            }

            return false;
        }

        public string installUrl {
            set {
                _installUrl = value;
            }
            get {
                return _installUrl;
            }
        }
    }
}
