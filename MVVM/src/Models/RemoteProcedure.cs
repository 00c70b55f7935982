using Newtonsoft.Json;

namespace MVVM.Models
{

    /// <summary>
    /// Holds the procedure fields as plain strings and builds its JSON settings text from them on
    /// each read.
    /// </summary>
    public class RemoteProcedure
    {
        /// <summary>
        /// Короткое описание
        /// </summary>
        public string ShortName
        {
            set
            {
                m_shortName = value;
            }
            get
            {
                return m_shortName;
            }
        }
        /// <summary>
        /// Полное описание
        /// </summary>
        public string Name
        {
            set
            {
                m_name = value;
            }
            get
            {
                return m_name;
            }
        }


        /// <summary>
        /// Подпись испытания, переходящая из "Тестовый метод"
        /// </summary>
        public string TestMethod
        {
            set
            {
                m_testMethod = value;
            }
            get
            {
                return m_testMethod;
            }
        }

        /// <summary>
        /// Список языковых сигнатур
        /// </summary>
        public string Lang
        {
            set
            {
                m_lang = value;
            }
            get
            {
                return m_lang;
            }
        }


        /// <summary>
        /// Список автоматизированных процедур
        /// </summary>
        public string AutoProcedure
        {
            set
            {
                m_autoProcedures = value;
            }
            get
            {
                return m_autoProcedures;
            }
        }


        /// <summary>
        /// Текстовое описание в формате JSON
        /// </summary>
        public string ProcedureSettings
        {
            get
            {
                // Each value is written as a JSON string in its own key, so one field's
                // text never alters another.
                return "{\"shortName\": " + JsonConvert.ToString(this.ShortName ?? "") + ",\"name\": " + JsonConvert.ToString(this.Name ?? "") + ",\"testMethod\": " + JsonConvert.ToString(this.TestMethod ?? "") + ",\"langSignature\": " + JsonConvert.ToString(this.Lang ?? "") + ",\"autoProcedures\": " + JsonConvert.ToString(this.AutoProcedure ?? "") + "}";
            }
        }

        /// <summary>
        /// Fields start empty, so a procedure whose properties were never set still yields every
        /// JSON key, each with an empty value.
        /// </summary>
        private string m_shortName = "";
        private string m_name = "";
        private string m_testMethod = "";
        private string m_lang = "";
        private string m_autoProcedures = "";
    }
}
