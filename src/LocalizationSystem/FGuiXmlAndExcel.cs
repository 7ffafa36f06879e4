/*
 * Converts an XML document to a spreadsheet and back with NPOI, so its text can be edited in a
 * spreadsheet. The writer flattens the document into rows: one per declaration, one per top-level
 * element with its child count, then one per child with type, name, text and attribute name/value
 * pairs. The reader loads the "xml" sheet from .xls or .xlsx, rebuilds the declaration and each
 * top-level element, using the child count to know how many following rows belong to it, and saves
 * the result. Only two levels survive: anything nested in a child is kept only as that child's
 * inner text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Utility.GameSystem.LocalizationSystem
{
    public static class FGuiXmlAndExcel
    {
        public const string ExcelSheetName = "xml";

        public static void FGuiXml2Excel(this XmlDocument xmlDoc, string excelPath)
        {
            var xmlViewDataList = new List<List<string>>();
            //第一层 < 有内容
            foreach (XmlNode xmlNode in xmlDoc.ChildNodes)
            {
                switch (xmlNode.NodeType)
                {
                    case XmlNodeType.Element:
                        XmlElement element = (XmlElement)xmlNode;
                        var element_dataList = new List<string> { };
                        // An element's Value is null, so column 2 is written empty; the child
                        // count sits in column 3 for the reader.
                        element_dataList.Add(element.NodeType.ToString(), element.Name, element.Value, element.ChildNodes.Count.ToString());
                        xmlViewDataList.Add(element_dataList);

                        foreach (XmlNode subNode in element.ChildNodes)
                        {
                            // Child node types other than Element and Comment (text, CDATA) add a
                            // row holding only their type, which the reader skips, so the row count
                            // always matches the child count written above.
                            List<string> dataList = new List<string> { };
                            switch (subNode.NodeType)
                            {
                                case XmlNodeType.Element:
                                    XmlElement subEle = (XmlElement)subNode;
                                    // An element row holds type, name, inner text, then attribute
                                    // pairs: an item element with id a, lang en and text Hi gives
                                    // Element, item, Hi, id, a, lang, en.
                                    dataList.Add(subEle.NodeType.ToString(), subEle.Name, subEle.InnerText);
                                    foreach (XmlAttribute xmlAttribute in subEle.Attributes)
                                    {
                                        dataList.Add(xmlAttribute.Name, xmlAttribute.Value);
                                    }
                                    break;
                                case XmlNodeType.Comment:
                                    XmlComment subComment = (XmlComment)subNode;
                                    // A comment's Name is "#comment", and its text lands in column
                                    // 2.
                                    dataList.Add(subComment.NodeType.ToString(), subComment.Name, subComment.Value);
                                    break;
                                default:
                                    dataList.Add(subNode.NodeType.ToString());
                                    break;
                            }

                            xmlViewDataList.Add(dataList);
                        }

                        break;

                    case XmlNodeType.XmlDeclaration:
                        XmlDeclaration declarativeN = (XmlDeclaration)xmlNode;
                        // The declaration row holds version, encoding and standalone in columns 1
                        // to 3.
                        var node_dataList = new List<string> { XmlNodeType.XmlDeclaration.ToString(), declarativeN.Version, declarativeN.Encoding, declarativeN.Standalone };
                        xmlViewDataList.Add(node_dataList);
                        break;
                }
            }

            IWorkbook excelDoc = new XSSFWorkbook();
            ICellStyle GetCellStyle(short colorIndex)
            {
                ICellStyle style = excelDoc.CreateCellStyle();
                style.FillPattern = FillPattern.SolidForeground;
                style.FillForegroundColor = colorIndex;
                style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
                style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
                style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;

                return style;
            }

            ISheet sheet = excelDoc.CreateSheet(FGuiXmlAndExcel.ExcelSheetName);
            // Width is in 1/256ths of a character, so column 2, the text column, is 100 characters
            // wide.
            sheet.SetColumnWidth(2, 256 * 100);
            var commentStyle = GetCellStyle(IndexedColors.Grey25Percent.Index);
            var copyStyle = GetCellStyle(IndexedColors.White.Index);
            var headStyle = GetCellStyle(IndexedColors.Grey50Percent.Index);

            for (int rowIndex = 0; rowIndex < xmlViewDataList.Count; rowIndex++)
            {
                var row = sheet.CreateRow(rowIndex);
                ICellStyle colorType = null;
                // Only column 2 of comment and element rows is colored; declaration rows and rows
                // holding only a type keep the header style in every column.
                switch (xmlViewDataList[rowIndex][0])
                {
                    case "Comment":
                        colorType = commentStyle;
                        break;
                    case "Element":
                        colorType = copyStyle;
                        break;
                }
                // Every row is written as exactly seven cells, so at most two attribute pairs fit
                // and shorter rows are padded with empty cells.
                for (int colIndex = 0; colIndex < 7; colIndex++)
                {
                    var cell = row.CreateCell(colIndex, CellType.String);
                    if (colIndex < xmlViewDataList[rowIndex].Count)
                    {
                        cell.SetCellValue(xmlViewDataList[rowIndex][colIndex] ?? "");
                    }
                    if (colIndex == 2 && colorType != null)
                    {
                        cell.CellStyle = colorType;
                    }
                    else
                    {
                        cell.CellStyle = headStyle;
                    }
                }
            }

            //然后将Excel的内容进行保存, Write() 会在真正磁盘上产生一个文件,而不是在内存中
            using (FileStream fs = File.Open(excelPath, FileMode.Create))
            {
                // FileMode.Create overwrites any existing file at excelPath.
                excelDoc.Write(fs);
                excelDoc.Close();
            }
        }
        public static void Excel2FGuiXml(this XmlDocument xmlDoc, string excelPath, string xmlPath)
        {
            using (var list = Buffers.SpawnList<List<string>>())
            {
                IWorkbook workbook = null;
                using (FileStream fileStream = File.OpenRead(excelPath))
                {
                    // The format is picked by extension; any other extension returns without
                    // changing xmlDoc or saving.
                    switch (Path.GetExtension(fileStream.Name))
                    {
                        case ".xls"://xls2003 																	
                            workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fileStream);
                            break;
                        case ".xlsx":
                            workbook = new XSSFWorkbook(fileStream);
                            break;
                    }
                    if (workbook == null) { return; }
                }
                ISheet sheet = workbook.GetSheet(FGuiXmlAndExcel.ExcelSheetName);
                // LastRowNum is the zero-based index of the last row, hence the +1.
                for (int rowIndex = 0; rowIndex < sheet.LastRowNum + 1; rowIndex++)
                {
                    IRow row = sheet.GetRow(rowIndex);
                    List<string> cellList = new List<string>();
                    foreach (ICell cell in row.Cells)
                    {
                        cellList.Add(cell.StringCellValue);
                    }
                    list.Add(cellList);
                }

                // Existing content is cleared so the document is rebuilt only from the sheet.
                xmlDoc.RemoveAll();
                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i][0])
                    {
                        case "XmlDeclaration":
                            var xmlDeclaration = xmlDoc.CreateXmlDeclaration(list[i][1], list[i][2], list[i][3]);
                            xmlDoc.AppendChild(xmlDeclaration);
                            break;
                        case "Element":
                            XmlElement ele = xmlDoc.CreateElement(list[i][1]);
                            // Rows i+1 to i+childLen belong to this element: an element on row 1
                            // with count 3 owns rows 2, 3 and 4, and i then jumps so the loop
                            // resumes at row 5.
                            int childLen = int.Parse(list[i][3]);
                            for (int i2 = i + 1; i2 <= childLen + i; i2++)
                            {

                                switch (list[i2][0])
                                {
                                    case "Comment":
                                        // The comment text is read back from column 2.
                                        XmlComment comment = xmlDoc.CreateComment(list[i2][2]);
                                        ele.AppendChild(comment);

                                        break;
                                    case "Element":
                                        XmlElement subEle = xmlDoc.CreateElement(list[i2][1]);
                                        subEle.InnerText = list[i2][2];
                                        // Attribute pairs are read two at a time up to the
                                        // first empty name, as the writer pads rows to seven cells.
                                        for (int j = 3; j < list[i2].Count && list[i2][j] != ""; j += 2)
                                        {
                                            subEle.SetAttribute(list[i2][j], list[i2][j + 1]);
                                        }
                                        ele.AppendChild(subEle);

                                        break;
                                }
                            }
                            i += childLen;
                            xmlDoc.AppendChild(ele);
                            break;
                    }
                }
            }

            // Reached only after a workbook was loaded, so xmlPath is written from the rebuilt
            // document.
            xmlDoc.Save(xmlPath);
        }
    }
}
