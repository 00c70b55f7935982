// Stand-in for bpac, the Brother b-PAC label printing library (a device library; no package registry
// serves it). A document opens its template, takes the data of its objects and, when printed, writes
// the job to the file that the appSettings key "BpacOutputFile" names (by default bpac/job.txt in the
// local application data).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace bpac
{
    [Flags]
    public enum PrintOptionConstants
    {
        bpoDefault = 0,
        bpoAutoCut = 0x1,
        bpoQuality = 0x10000
    }

    public interface IObject
    {
        string Name { get; }
        bool SetData(int kind, string data, int option);
    }

    public class LabelObject : IObject
    {
        public string Name { get; set; }
        public string Data { get; private set; }

        public bool SetData(int kind, string data, int option)
        {
            Data = data;
            return true;
        }
    }

    public class Document
    {
        private readonly Dictionary<string, LabelObject> _objects = new Dictionary<string, LabelObject>();
        private string _template;
        private string _jobName;

        public bool Open(string templatePath)
        {
            _template = templatePath;
            _objects.Clear();
            return File.Exists(templatePath);
        }

        public IObject GetObject(string name)
        {
            if (!_objects.ContainsKey(name))
                _objects[name] = new LabelObject { Name = name };
            return _objects[name];
        }

        public bool StartPrint(string documentName, PrintOptionConstants options)
        {
            _jobName = documentName;
            return true;
        }

        public bool PrintOut(int copies, PrintOptionConstants options)
        {
            string file = ConfigurationManager.AppSettings["BpacOutputFile"]
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bpac", "job.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            using (var job = new StreamWriter(file, true))
            {
                job.WriteLine("JOB " + _jobName + " " + _template + " copies=" + copies + " options=" + options);
                foreach (LabelObject labelObject in _objects.Values)
                    job.WriteLine("OBJECT " + labelObject.Name + " " + labelObject.Data);
            }
            return true;
        }

        public bool EndPrint()
        {
            return true;
        }

        public void Close()
        {
            _objects.Clear();
        }
    }

    public class DocumentClass : Document
    {
    }
}
