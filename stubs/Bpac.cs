// Stand-in for bpac, the Brother b-PAC label printing library (a device library; no package registry
// serves it). A document opens its template (a P-touch label file: a zip holding label.xml) and answers
// only the objects named in it, takes the data of its objects (an image object the picture's bytes) and,
// when printed, writes the job to the file that the appSettings key "BpacOutputFile" names (by default
// bpac/job.txt in the local application data).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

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
        public bool IsImage { get; set; }
        public string Data { get; private set; }

        /// <summary>
        /// An image object is given the path of its picture: it keeps the picture's bytes in Base64.
        /// </summary>
        public bool SetData(int kind, string data, int option)
        {
            Data = IsImage ? "image " + Convert.ToBase64String(File.ReadAllBytes(data)) : data;
            return true;
        }
    }

    public class Document
    {
        private readonly Dictionary<string, LabelObject> _objects = new Dictionary<string, LabelObject>();
        private string _template;
        private string _paper;
        private string _jobName;

        /// <summary>
        /// Reads the paper and the objects (named by objectName in pt:expanded) of the template's label.xml.
        /// </summary>
        public bool Open(string templatePath)
        {
            _template = templatePath;
            _objects.Clear();
            if (!File.Exists(templatePath))
                return false;
            XDocument label;
            using (ZipArchive archive = ZipFile.OpenRead(templatePath))
            using (Stream stream = archive.GetEntry("label.xml").Open())
                label = XDocument.Load(stream);
            XElement paper = label.Descendants().First(element => element.Name.LocalName == "paper");
            _paper = paper.Attribute("width").Value + " x " + paper.Attribute("height").Value;
            foreach (XElement expanded in label.Descendants().Where(element => element.Name.LocalName == "expanded"))
            {
                string name = expanded.Attribute("objectName").Value;
                _objects[name] = new LabelObject { Name = name, IsImage = expanded.Parent.Parent.Name.LocalName == "image" };
            }
            return true;
        }

        public IObject GetObject(string name)
        {
            LabelObject labelObject;
            return _objects.TryGetValue(name, out labelObject) ? labelObject : null;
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
                job.WriteLine("JOB " + _jobName + " " + _template + " paper=" + _paper + " copies=" + copies + " options=" + options);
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
