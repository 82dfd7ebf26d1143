/*
 * Loads a catalogue of monitor models, grouped by manufacturer, from an XML file into
 * facturerList_. It remembers a selected manufacturer and model and can write the whole catalogue
 * back. The instance from getInstance holds the list, the selection and the file path, so
 * LoadMonitorsFiles must run before SaveMonitorsFile, which saves to the path that load stored.
 * Decimal attributes go through UtilityDll.MyDoubleParse and integers through Int32.Parse.
 * GetSelectedFacturerAndModel finds the stored selection in the loaded list.
 */
using System;
using System.Windows;
using System.Xml;
using System.Collections.ObjectModel;
namespace XSpliteS
{
    /// <summary>
    /// One manufacturer entry: its Id, its name and the models under it. modelList is an
    /// ObservableCollection, so bound views see models being added.
    /// </summary>
    public class Facturer
    {
      public int Id { get; set; }
      public ObservableCollection<cls_monitors> modelList = new ObservableCollection<cls_monitors>();
      public string manufacturer { get; set; }
    }
    public class MonitorUtility
    {
        private static MonitorUtility _monitorUtility;
        private MonitorUtility()
        {
            _monitor_path_file = "";
        }
        /// <summary>
        /// Creates the instance on the first call and returns that same one afterwards.
        /// </summary>
        public static MonitorUtility getInstance()
        {
            if (_monitorUtility == null)
            {
                _monitorUtility = new MonitorUtility();
            }
            return _monitorUtility;
        }

        /// <summary>
        /// The selection is read from the root element's attributes on load and written back on
        /// save.
        /// </summary>
        public string selected_facturer = "";
        public string selected_model = "";
        public ObservableCollection<Facturer> facturerList_ = new ObservableCollection<Facturer>();
        private string _monitor_path_file = "";
        public bool LoadMonitorsFiles(string file_path)
        {
            // Clearing first means a second load replaces the list rather than adding to it.
            facturerList_.Clear();
            this._monitor_path_file = file_path;
            XmlDocument xmlDoc1 = new XmlDocument();
            xmlDoc1.Load(this._monitor_path_file);
            // Every element named facturers anywhere in the document is read, though the save
            // writes only one as the root.
            XmlNodeList list = xmlDoc1.GetElementsByTagName("facturers");
            cls_monitors temp_monitor = null;

            UtilityDll.OutputDebugStringW("LoadMonitorsFiles() entry");

            foreach (XmlNode node in list)
            {
                XmlElement xmlElement = (XmlElement)node;
                XmlNodeList list1 = xmlElement.ChildNodes;

                // The selection is read only when the root has exactly two attributes; otherwise
                // it keeps its previous value.
                if (xmlElement.Attributes.Count == 2)
                {
                    selected_facturer = xmlElement.Attributes["manufacturer"].Value;
                    selected_model = xmlElement.Attributes["model"].Value;
                }


                foreach (XmlNode childNode in list1) //获取子节点 
                {
                    Console.WriteLine(childNode.Name);

                    if ("facturer" == childNode.Name)
                    {
                        XmlElement xmlElement1 = (XmlElement)childNode;
                        XmlNodeList modelNodes = xmlElement1.ChildNodes;
                        Console.WriteLine("modelList= " + modelNodes.Count.ToString());

                        Facturer tempFacturer = new Facturer();

                        // A facturer element without exactly two attributes is still added, with
                        // Id 0 and a null manufacturer, and its models take that null name.
                        if (childNode.Attributes.Count == 2)
                        {
                            tempFacturer.Id = Int32.Parse(childNode.Attributes["Id"].Value);
                            tempFacturer.manufacturer = childNode.Attributes["manufacturer"].Value;
                        }
                        facturerList_.Add(tempFacturer);
                        foreach (XmlNode modelNode in modelNodes) //获取子节点 
                        {
                            Console.WriteLine(modelNode.Name);

                            // Only children named model are read, and every attribute below must
                            // be present. A missing attribute makes Attributes[...] null, so
                            // .Value throws and the load stops with the list partly filled.
                            if ("model" == modelNode.Name)
                            {
                                temp_monitor = new cls_monitors();
                                temp_monitor.Id = Int32.Parse(modelNode.Attributes["Id"].Value);
                                temp_monitor.manufacturer = tempFacturer.manufacturer;
                                temp_monitor.model = modelNode.Attributes["model"].Value;
                                // Values such as "-0.5" are parsed digit by digit, using '.' as
                                // the decimal point whatever the current culture is.
                                temp_monitor.screenWidth = UtilityDll.MyDoubleParse(modelNode.Attributes["screenWidth"].Value);
                                temp_monitor.screenHeight = UtilityDll.MyDoubleParse(modelNode.Attributes["screenHeight"].Value);

                                temp_monitor.bezelLeft = UtilityDll.MyDoubleParse(modelNode.Attributes["bezelLeft"].Value);
                                temp_monitor.bezelRight = UtilityDll.MyDoubleParse(modelNode.Attributes["bezelRight"].Value);
                                temp_monitor.bezelTop = UtilityDll.MyDoubleParse(modelNode.Attributes["bezelTop"].Value);
                                temp_monitor.bezelBottom = UtilityDll.MyDoubleParse(modelNode.Attributes["bezelBottom"].Value);
                                temp_monitor.resolutionWidth = Int32.Parse(modelNode.Attributes["resolutionWidth"].Value);
                                temp_monitor.resolutionHeight = Int32.Parse(modelNode.Attributes["resolutionHeight"].Value);

                                temp_monitor.refreshRate = Int32.Parse(modelNode.Attributes["refreshRate"].Value);
                                temp_monitor.dotPitch = UtilityDll.MyDoubleParse(modelNode.Attributes["dotPitch"].Value);

                                tempFacturer.modelList.Add(temp_monitor);
                            }
                        }
                       
                    }
                }
            }

            // Returns false on every path. A missing file or a malformed attribute shows up as an
            // exception instead.
            return false;
        }

        /// <summary>
        /// Rebuilds the document from facturerList_ and overwrites the file loaded last.
        /// facturerName and ModelName become the new selection, both on this object and on the root
        /// element.
        /// </summary>
        public bool SaveMonitorsFile(string facturerName, string ModelName)
        {
            this.selected_facturer = facturerName;
            this.selected_model = ModelName;

            XmlDocument doc = new XmlDocument();

            //写入XML文档头
            XmlDeclaration xmldec;
            xmldec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmldec);

            XmlElement element1 = doc.CreateElement("facturers");
            string temp_str = "";

            element1.SetAttribute("manufacturer", facturerName);
            element1.SetAttribute("model", ModelName);
            for (int j = 0; j < facturerList_.Count; j++)
            {
                Facturer facturer = facturerList_[j];
                XmlElement eleChild = doc.CreateElement("facturer");
                eleChild.SetAttribute("Id", facturer.Id.ToString());
                eleChild.SetAttribute("manufacturer", facturer.manufacturer);
                for (int i = 0; i < facturer.modelList.Count; i++)
                {
                    cls_monitors temp_monitor = facturer.modelList[i];
                    XmlElement element = doc.CreateElement("model");
                    element.SetAttribute("Id", temp_monitor.Id.ToString());
                    element.SetAttribute("manufacturer", temp_monitor.manufacturer);
                    element.SetAttribute("model", temp_monitor.model);
                    // Width and height are recomputed as resolution times dot pitch, both in the
                    // file and on the in-memory object, replacing the loaded sizes; 1920 × 0.2745
                    // gives 527.04.
                    temp_monitor.screenWidth = temp_monitor.resolutionWidth * temp_monitor.dotPitch;

                    // Sizes and bezels are written with two decimals, while dotPitch below keeps
                    // its full default format.
                    temp_str = temp_monitor.screenWidth.ToString("0.00");
                    element.SetAttribute("screenWidth", temp_str);
                    temp_monitor.screenHeight = temp_monitor.resolutionHeight * temp_monitor.dotPitch;
                    temp_str = temp_monitor.screenHeight.ToString("0.00");
                    element.SetAttribute("screenHeight", temp_str);
                    temp_str = temp_monitor.bezelLeft.ToString("0.00");
                    element.SetAttribute("bezelLeft", temp_str);
                    temp_str = temp_monitor.bezelRight.ToString("0.00");
                    element.SetAttribute("bezelRight", temp_str);
                    temp_str = temp_monitor.bezelTop.ToString("0.00");
                    element.SetAttribute("bezelTop", temp_str);
                    temp_str = temp_monitor.bezelBottom.ToString("0.00");
                    element.SetAttribute("bezelBottom", temp_str);
                    element.SetAttribute("resolutionWidth", temp_monitor.resolutionWidth.ToString());
                    element.SetAttribute("resolutionHeight", temp_monitor.resolutionHeight.ToString());
                    element.SetAttribute("refreshRate", temp_monitor.refreshRate.ToString());
                    element.SetAttribute("dotPitch", temp_monitor.dotPitch.ToString());

                    eleChild.AppendChild(element);
                }
                element1.AppendChild(eleChild);
            }
            doc.AppendChild(element1);
            doc.Save(this._monitor_path_file);
            return true;
        }

        /// <summary>
        /// Finds the first model whose manufacturer and model names equal the stored selection. If
        /// the first manufacturer of that name lacks the model, later ones with the same name are
        /// also checked. On success, model refers to the stored object itself, so edits through it
        /// reach facturerList_ and the next save. On failure, model is unchanged and the method
        /// returns false.
        /// </summary>
        public bool GetSelectedFacturerAndModel(ref cls_monitors model)
        {
            int count = this.facturerList_.Count;
            for (int i = 0; i < count; i++)
            {
                if (this.facturerList_[i].manufacturer == this.selected_facturer)
                {
                    for (int j = 0; j < this.facturerList_[i].modelList.Count; j++)
                    {
                        if (this.facturerList_[i].modelList[j].model == this.selected_model)
                        {
                            model = this.facturerList_[i].modelList[j];
                            return true;
                        }
                    }
                }

            }
            return false;
        }
    }
}
