// Stand-in for WMI (System.Management), which Mono does not implement. It has only the members
// HT32F.findDevice calls. The class Win32_DiskDrive lists one disk drive: the stand-in board
// named by the environment variable PRISATOR_BOARD (the path of its flash image file, which
// the stand-in CreateFile opens), with a Model containing MTP_EZIO. With the variable unset it
// lists no drive.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        private string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> drives = new List<ManagementObject>();
            string board = Environment.GetEnvironmentVariable("PRISATOR_BOARD");
            if (className == "Win32_DiskDrive" && !string.IsNullOrEmpty(board))
            {
                ManagementObject drive = new ManagementObject();
                drive.Properties.Add("Model", "MTP_EZIO USB Device");
                drive.Properties.Add("DeviceID", board);
                drives.Add(drive);
            }
            return new ManagementObjectCollection(drives);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private PropertyDataCollection properties = new PropertyDataCollection();

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }
    }

    public class PropertyDataCollection
    {
        private Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        internal void Add(string name, object value)
        {
            properties[name] = new PropertyData(value);
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data;
                properties.TryGetValue(propertyName, out data);
                return data;
            }
        }
    }

    public class PropertyData
    {
        private object value;

        internal PropertyData(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
        }
    }
}
