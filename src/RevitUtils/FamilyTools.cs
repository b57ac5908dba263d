/*
 * Static helpers that move Revit families between .rfa files, the active project reached through
 * RevitTools, and opened family documents. Lookups match files to loaded families by file name and
 * wrap each file as a LoadedFamily or an UnloadedFamily. Other methods read types, views and
 * parameter values into strings or rows, which GetParameterTable hands to FamilyParametersTable.
 * Loading checks the year a file was saved in against the running Revit before it touches the
 * project. Calls that use RevitApp, RevitDoc or RevitUIDoc need RevitTools.RevitUIApp set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AppResult = Autodesk.Revit.UI.Result;

namespace RevitUtils
{
    public class FamilyTools : RevitTools
    {
        #region 常规操作
        /// <summary>
        /// Opens the file as a separate document and loads it into the active project only when it
        /// is a family document, then closes it without saving. Returns null when the file is not a
        /// family or loading throws.
        /// </summary>
        public static Family LoadFamilyFromRfaFile(string rfaFile)
        {
            // 打开族文件
            Document dFamily = RevitApp.OpenDocumentFile(rfaFile);
            Family family = null;
            if (dFamily.IsFamilyDocument)
            {
                try
                {
                    family = dFamily.LoadFamily(RevitDoc);
                }
                catch (Exception e)
                { }
            }
            dFamily.Close(false);
            return family;
        }

        public static Family LoadFamily(Document familyDocument, Document document)
        {
            // 载入族到项目中
            Family family = familyDocument.LoadFamily(document);
            return family;
        }

        /// <summary>
        /// A file saved in a newer version returns Cancelled without touching the project. For
        /// example, a 2021 file under Revit 2019 gives 2021 &gt; 2019 and is cancelled. A file
        /// whose version cannot be read gives 0 and is always attempted.
        /// </summary>
        public static AppResult ExcecuteLoadFamily(string rfaFile)
        {
            AppResult result = AppResult.Succeeded;
            // VersionNumber holds the year as text, such as "2019", so it parses straight to the
            // value compared below.
            int revitVersion = int.Parse(RevitUIApp.Application.VersionNumber);
            int familyVersion = GetVersion(rfaFile);
            bool canOpen = familyVersion <= revitVersion;
            if (!canOpen)
            {
                result = AppResult.Cancelled;
            }
            else
            {
                using (Transaction trans = new Transaction(RevitDoc, "LoadFamily"))
                {
                    trans.Start();
                    // A load exception sets the result to Failed, and the transaction is still
                    // committed afterwards.
                    try
                    {
                        RevitDoc.LoadFamily(rfaFile);
                    }
                    catch (Exception e)
                    {
                        result = AppResult.Failed;
                    }
                    trans.Commit();
                }
            }
            return result;
        }
        #endregion

        #region 加载族
        public static Family LoadFamily(string rfaFile)
        {
            Family family = null;
            // ExecuteCommand invokes the delegate at once, so the family assigned through out
            // inside the lambda is set by the time it is returned.
            ExecuteCommand(RevitDoc, () =>
            {
                using (Transaction trans = new Transaction(RevitDoc, "LoadFamily"))
                {
                    trans.Start();
                    RevitDoc.LoadFamily(rfaFile, out family);
                    trans.Commit();
                }
            });
            return family;
        }
        #endregion

        #region
        /// <summary>
        /// Compares the file name without its extension against every family in the active project,
        /// trimmed and upper-cased on both sides, so "Door.rfa" matches a family named " door ".
        /// The first match wins, and loadedFamily is null when nothing matches.
        /// </summary>
        public static bool GetLoadedFamilyByRfaFile(string rfaFile, out Family loadedFamily)
        {
            string rfaName = Path.GetFileNameWithoutExtension(rfaFile).Trim().ToUpper();
            FilteredElementCollector collector = new FilteredElementCollector(RevitDoc);
            collector.OfClass(typeof(Autodesk.Revit.DB.Family));
            FilteredElementIterator iter = collector.GetElementIterator();
            while (iter.MoveNext())
            {
                if (iter.Current.Name.Trim().ToUpper() == rfaName)
                {
                    loadedFamily = iter.Current as Family;
                    return true;
                }
            }
            loadedFamily = null;
            return false;
        }
        public static List<MyFamily> GetFamiliesFromFolder(string folder)
        {
            // Only .rfa files directly in the folder are read. Each file yields exactly one entry,
            // in the order GetFiles returns: a LoadedFamily when a project family has the same
            // name, an UnloadedFamily otherwise.
            string[] rfaFiles = Directory.GetFiles(folder, "*.rfa", SearchOption.TopDirectoryOnly);
            List<MyFamily> myFamilies = new List<MyFamily>();

            Family loadedFamily = null;
            foreach (string rfaFile in rfaFiles)
            {
                if (GetLoadedFamilyByRfaFile(rfaFile, out loadedFamily))
                {
                    LoadedFamily lfamily = new LoadedFamily(loadedFamily, rfaFile);
                    myFamilies.Add(lfamily);
                }
                else
                {
                    UnloadedFamily unloaded = new UnloadedFamily(rfaFile);
                    myFamilies.Add(unloaded);
                }
            }
            return myFamilies;
        }

        /// <summary>
        /// Makes the same loaded-or-unloaded choice as GetFamiliesFromFolder, for a single file.
        /// </summary>
        public static MyFamily GetMyFamilyFromFile(string rfaFile)
        {
            Family loadedFamily = null;
            MyFamily myFamily = null;
            if (GetLoadedFamilyByRfaFile(rfaFile, out loadedFamily))
            {
                myFamily = new LoadedFamily(loadedFamily, rfaFile);
            }
            else
            {
                myFamily = new UnloadedFamily(rfaFile);
            }
            return myFamily;
        }
        #endregion

        #region 获取视图和族类型
        public static List<MyViewData> GetViewsFromFamilyDocument(Document familyDoc, out IEnumerable<View> views)
        {
            // Keeps only views that can be printed. The out sequence is this unevaluated query, so
            // each enumeration of it runs the collector again, while the returned list pairs each
            // view with its name.
            IEnumerable<View> printableViews = new FilteredElementCollector(familyDoc).OfClass(typeof(View)).Cast<View>().Where(v => v.CanBePrinted);
            List<MyViewData> viewDatas = new List<MyViewData>();
            foreach (View view in printableViews)
            {
                viewDatas.Add(new MyViewData
                {
                    Name = view.Name,
                    Value = view
                });
            }
            views = printableViews;
            return viewDatas;
        }
        public static List<FamilySymbol> GetFamilySymbolFromFamilyDocument(Document familyDoc)
        {
            // Returns every FamilySymbol in the given document, including symbols with blank
            // names.
            IEnumerable<FamilySymbol> symbols = new FilteredElementCollector(familyDoc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>();
            return symbols.ToList();
        }
        #endregion

        #region 获取参数集
        /// <summary>
        /// ElementId values are turned into names through the document that owns the type.
        /// </summary>
        public static ParaSet GetParametersFromFamilySymbol(FamilySymbol fs)
        {
            ParaSet paraSet = new ParaSet();
            Document doc = fs.Document;
            
            // Each parameter becomes one pair holding its definition name and group, in
            // ParametersMap order.
            foreach (Parameter param in fs.ParametersMap)
            {
                ParaSet.KeyValuePair pair = new ParaSet.KeyValuePair()
                {
                     Key = param.Definition.Name,
                     Group = param.Definition.ParameterGroup.ToString()
                };
                
                // None, Integer and Double take the display string with units. An ElementId of -1
                // leaves Value unset.
                switch (param.StorageType)
                {
                    case StorageType.None:
                    case StorageType.Integer:
                    case StorageType.Double:
                        pair.Value = param.AsValueString();
                        break;
                    case StorageType.ElementId:
                        string id = param.AsElementId().IntegerValue.ToString();
                        if (id != "-1")
                            pair.Value = doc.GetElement(new ElementId(int.Parse(id))).Name;
                        break;
                    case StorageType.String:
                        pair.Value = param.AsString();
                        break;
                }
                paraSet.List.Add(pair);
            }
            return paraSet;
        }
        #endregion

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static AppResult ExecuteCommand(Document doc, Action action)
        {
            // Runs the action synchronously and returns Succeeded. Any transaction has to be
            // opened inside the action, as LoadFamily does, and exceptions from the action reach
            // the caller.
            action.Invoke();
            return AppResult.Succeeded;
        }

        /// <summary>
        /// 生成族预览图
        /// </summary>
        /// <param name="rfaFile"></param>
        /// <returns></returns>
        public static System.Drawing.Image GetImage(string rfaFile)
        {
            // Returns a 150×150 thumbnail cloned while the creator is still in use, or null if
            // creating it throws.
            System.Drawing.Bitmap image = null;
            using (var creator = new ThumbnailCreator(150, 150))
            {
                try
                {
                    var img = creator.GetThumbNail(rfaFile);
                    image = img.Clone() as System.Drawing.Bitmap;
                }
                catch (Exception e)
                {
                }
                creator.Dispose();
            }
            return image;
        }

        public static Dictionary<string, System.Drawing.Image> GetImages(string rfaFolder)
        {
            // Keys are the full paths of the .rfa files at the folder's top level. A file whose
            // thumbnail fails still gets an entry, with a null image.
            Dictionary<string, System.Drawing.Image> images = new Dictionary<string, System.Drawing.Image>();
            DirectoryInfo info = new DirectoryInfo(rfaFolder);
            var files = info.GetFiles("*.rfa");

            foreach (var rfaFile in files)
            {
                var image = GetImage(rfaFile.FullName);
                images.Add(rfaFile.FullName, image);
            }
            return images;
        }
        #region 获取族参数
        /// <summary>
        /// 测试使用: 得到族参数
        /// </summary>
        /// <param name="rfaFile"></param>
        public static void Test(string rfaFile)
        {
            // Gathers each associated parameter's name, a tab and its value into one string, shows
            // it in a dialog, then closes the family document without saving.
            Document fDoc = RevitApp.OpenDocumentFile(rfaFile);
            FamilyManager fm = fDoc.FamilyManager;
            string str = "";
            foreach (FamilyParameter fp in fm.Parameters)
            {
                foreach (Parameter p in fp.AssociatedParameters)
                {
                    str += p.Definition.Name + "\t ";
                    switch (p.StorageType)
                    {
                        case StorageType.Double:
                            #region Double,
                            str += p.AsValueString();
                            break;
                        #endregion
                        case StorageType.ElementId:
                            #region ElementId,
                            string id = p.AsElementId().IntegerValue.ToString();
                            if (id != "-1")
                            {
                                string fcStr = fDoc.GetElement(new ElementId(int.Parse(id))).Name;
                                str += fcStr;
                            }
                            break;
                        #endregion
                        case StorageType.Integer:
                            #region Integer,
                            str += p.AsValueString();
                            break;
                        #endregion
                        case StorageType.None:
                            str += p.AsValueString();
                            break;
                        case StorageType.String:
                            #region String
                            str += p.AsString();
                            break;
                            #endregion
                    }
                }
            }
            ShowMessageBox(str);
            fDoc.Close(false);
        }

        /// <summary>
        /// 得到族参数
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static List<string[]> GetParameter(string file, Document document)
        {
            // Builds the rows for FamilyParametersTable. Row 0 is a fixed header label followed by
            // every family parameter name, sorted by parameter group. Each later row is one family
            // type's label followed by its values in that same column order.
            List<string[]> strsList = new List<string[]>();
            FamilyManager fm = document.FamilyManager;

            var types = fm.Parameters.Cast<FamilyParameter>().OrderBy(d => d.Definition.ParameterGroup).ToList();
            List<string> list = new List<string>();
            StringBuilder sb = new StringBuilder();

            list.Add("族类型");
            foreach (FamilyParameter fp in types)
                list.Add(fp.Definition.Name);

            strsList.Add(list.ToArray());
            var coll = fm.Types.Cast<FamilyType>().ToList();
            foreach (FamilyType ft in coll)
            {
                string name = ft.Name;
                // With a single type, the row is kept even when its name is blank and is labelled
                // with the document's file name, so Desk.rfa gives "Desk". With several types,
                // types whose names are blank are dropped.
                if (coll.Count == 1 || !string.IsNullOrEmpty(name.Trim()))
                {
                    List<string> sL = new List<string>();
                    if (coll.Count == 1) sL.Add(System.IO.Path.GetFileNameWithoutExtension(document.PathName));
                    else sL.Add(name);
                    foreach (FamilyParameter fp in types)
                    {
                        string str = string.Empty;
                        switch (fp.StorageType)
                        {
                            case StorageType.Double:
                                str = ft.AsValueString(fp);
                                break;
                            case StorageType.ElementId:
                                ElementId id = ft.AsElementId(fp);
                                // Ids of -1 or below leave the cell empty.
                                if (id.IntegerValue > -1)
                                    str = document.GetElement(id).Name;
                                break;
                            case StorageType.Integer:
                                // A missing integer and a stored value of int.MinValue both become
                                // an empty cell.
                                int? value = ft.AsInteger(fp);
                                int intValue = value.HasValue ? value.Value : int.MinValue;
                                str = intValue == int.MinValue ? string.Empty : intValue.ToString();
                                break;
                            case StorageType.None:
                                str = ft.AsValueString(fp);
                                break;
                            case StorageType.String:
                                str = ft.AsString(fp);
                                break;
                        }
                        sL.Add(str);
                    }
                    strsList.Add(sL.ToArray());
                }
            }
            return strsList;
        }
        /// <summary>
        /// Wraps GetParameter's rows so that row 0 becomes Title and each type row is read through
        /// the indexer.
        /// </summary>
        public static FamilyParametersTable GetParameterTable(string file, Document familyDocument)
        {
            List<string[]> strsList = GetParameter(file, familyDocument);
            return new FamilyParametersTable(strsList);
        }
        #endregion


        #region 和版本相关的方法
        /// <summary>
        /// Reads SavedInVersion from the file header without opening the file and takes its third
        /// space-separated word as the year, so "Autodesk Revit 2019" gives 2019. Any exception,
        /// such as fewer than three words or a non-numeric word, returns 0.
        /// </summary>
        public static int GetVersion(string file)
        {
            try
            {
                var info = BasicFileInfo.Extract(file);
                string vername = info.SavedInVersion;
                var words = vername.Split(' ');
                var year = words[2];
                return Convert.ToInt32(year);
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        #endregion

        #region 放置族
        public static void OpenFamilyFile(string file)
        {
            // Opens the file and makes it the active document in the Revit UI.
            RevitUIApp.OpenAndActivateDocument(file);
        }
        public static void CreateFamilyInstance(FamilySymbol fs)
        {
            // Starts interactive placement of the symbol in the active UI document, where the user
            // picks the locations.
            RevitUIDoc.PromptForFamilyInstancePlacement(fs);
        }
        #endregion

        #region
        public static FamilySymbol GetFamilySymbolFromFamily(string familySymbolName, Family family)
        {
            // Matches names exactly and case-sensitively over the symbols VerTools returns, and
            // returns null when none matches.
            foreach (var fs in VerTools.GetFamilySymbols(family))
            {
                if (fs.Name == familySymbolName)
                {
                    return fs;
                }
            }
            return null;
        }

        public static List<FamilySymbol> GetFamilySymbolsFromFamily(Family family)
        {
            List<FamilySymbol> fss = new List<FamilySymbol>();
            foreach (var fs in VerTools.GetFamilySymbols(family))
            {
                // Symbols whose names are empty or only whitespace are left out.
                if (!string.IsNullOrEmpty(fs.Name.Trim()))
                {
                    fss.Add(fs);
                }
            }
            return fss;
        }
        #endregion
    }
}
