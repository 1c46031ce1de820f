/*
 * Stages clipboard content in one pending DataObject, publishes it, and reads back whatever the
 * clipboard holds. Callers make any mix of the Set* calls to add formats to the shared pending
 * object, then call SetClipboard. That call runs on the page canvas dispatcher's thread, replaces
 * the clipboard contents, disposes the staged PNG stream and starts a fresh pending object.
 * Reading goes straight to the system clipboard: GetClipboardDataType sorts the content into one
 * category, and GetData returns the matching payload. All callers share the single instance, so
 * data staged by different callers mixes until the next publish.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Threading;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    class ClipboardController
    {
        /// <summary>
        /// These private collection types act as clipboard format keys: SetData(object) names the
        /// format after the stored object's runtime type, so reads by typeof(...) match only data
        /// added as these types. [Serializable] lets a collection be serialized when it is placed
        /// on the system clipboard.
        /// </summary>
        [Serializable]
        private class PageClipboardData : System.Collections.ObjectModel.Collection<SHPenControl.PageDataObject>
        {
        }

        [Serializable]
        private class PageIdClipboardData : System.Collections.ObjectModel.Collection<SHPenData.PageId>
        {
        }

        [Serializable]
        private class ObjectClipboardData : System.Collections.ObjectModel.Collection<SHPenControl.ObjectValue>
        {
        }

        /// <summary>
        /// Single shared instance, created when the class is first used; the private constructor
        /// stops any other instance from being made.
        /// </summary>
        private static ClipboardController instance = new ClipboardController();
        /// <summary>
        /// Pending data collected by the Set* methods; it is replaced with an empty object after
        /// each publish.
        /// </summary>
        private DataObject dataObject = new DataObject();
        /// <summary>
        /// PNG bytes staged by SetPngImageData; the stream stays open until SetClipboardData has
        /// handed the data to the clipboard, then it is disposed and cleared.
        /// </summary>
        private System.IO.MemoryStream pngMemoryStream;

        /// <summary>SHPen DataObject method setting for</summary>
        private readonly string SHPenDataFomats_Png = "PNG";

        private ClipboardController()
        { }

        public static ClipboardController GetInstance()
        {
            return instance;
        }

        public SHPenData.Types.ClipboardDataTypes GetClipboardDataType()
        {
            // If the clipboard object is not a WPF DataObject, the cast yields null and the method
            // returns None.
            var dataObj = System.Windows.Clipboard.GetDataObject() as System.Windows.DataObject;
            if (dataObj != null)
            {
                // The checks go from the most specific format to the most generic, so content that
                // offers both object data and text is reported as Object.
                if (dataObj.GetDataPresent(typeof(PageClipboardData)) ||
                    dataObj.GetDataPresent(typeof(PageIdClipboardData)))
                    return SHPenData.Types.ClipboardDataTypes.Page;
                else if (dataObj.GetDataPresent(typeof(ObjectClipboardData)))
                    return SHPenData.Types.ClipboardDataTypes.Object;
                else if (dataObj.GetDataPresent(System.Windows.DataFormats.Bitmap) ||
                         dataObj.GetDataPresent(SHPenDataFomats_Png))
                    return SHPenData.Types.ClipboardDataTypes.Bitmap;
                else if (dataObj.GetDataPresent(System.Windows.DataFormats.Text))
                    return SHPenData.Types.ClipboardDataTypes.Text;
            }
            return SHPenData.Types.ClipboardDataTypes.None;
        }

        /// <summary>
        /// The order of checks differs from GetClipboardDataType. PNG is preferred over Bitmap, and
        /// page ids are checked right after page data.
        /// </summary>
        public object GetData()
        {
            var dataObj = System.Windows.Clipboard.GetDataObject() as System.Windows.DataObject;
            if (dataObj != null)
            {
                if (dataObj.GetDataPresent(typeof(PageClipboardData)))
                    return dataObj.GetData(typeof(PageClipboardData));
                else if (dataObj.GetDataPresent(typeof(PageIdClipboardData)))
                    return dataObj.GetData(typeof(PageIdClipboardData));
                else if (dataObj.GetDataPresent(typeof(ObjectClipboardData)))
                    return dataObj.GetData(typeof(ObjectClipboardData));
                else if (dataObj.GetDataPresent(SHPenDataFomats_Png))
                    return dataObj.GetData(SHPenDataFomats_Png);
                else if (dataObj.GetDataPresent(System.Windows.DataFormats.Bitmap))
                    return System.Windows.Clipboard.GetImage();
                else if (dataObj.GetDataPresent(System.Windows.DataFormats.Text))
                    return System.Windows.Clipboard.GetText();

            }
            return null;
        }

        public void SetObjectData(System.Collections.ObjectModel.Collection<SHPenControl.IObjectControl> controls)
        {
            // CreateCopyData returns an ObjectClipboardData, so SetData(object) keys it by that
            // runtime type, which matches the typeof(ObjectClipboardData) lookups in the read
            // methods.
            var copyData = CreateCopyData(controls);
            if (copyData == null)
                return;
            dataObject.SetData(copyData);
        }

        /// <summary>
        /// Returns null for null or empty input, and SetObjectData then sets no object data.
        /// </summary>
        public static System.Collections.ObjectModel.Collection<SHPenControl.ObjectValue> CreateCopyData(System.Collections.ObjectModel.Collection<SHPenControl.IObjectControl> controls)
        {
            if (controls == null || controls.Count <= 0)
                return null;

            var objects = new ObjectClipboardData();
            foreach (var control in controls)
            {
                // The object id's parent is the page id, and that page id's parent is the note id
                // used to find the note holding the control.
                var id = control.GetObjectId();
                var objValue = SHPenControl.NoteManager.GetInstance().GetNote(id.ParentId.ParentId).GetPage(id.ParentId).GetObjectValue(control);
                objects.Add(objValue);
            }
            return objects;
        }

        public void SetPageData(System.Collections.ObjectModel.Collection<SHPenData.PageId> ids)
        {
            if (ids == null || ids.Count <= 0)
                return;

            var pageIds = new PageIdClipboardData();
            foreach (var id in ids)
            {
                // Each id is rebuilt from its parent and its value as a string, and the rebuilt
                // ids are stored under the PageIdClipboardData format.
                pageIds.Add(new SHPenData.PageId(id.ParentId, id.Value.ToString()));
            }
            dataObject.SetData(pageIds);

        }

        public void SetImageData(System.Windows.Media.Imaging.BitmapSource image)
        {
            if (image == null)
                return;
            // autoConvert is false, so the image is stored only under the Bitmap format and offers
            // no converted formats.
            dataObject.SetData(System.Windows.DataFormats.Bitmap, image, false);
        }

        public void SetPngImageData(System.Windows.Media.Imaging.BitmapSource image)
        {
            if (image == null)
                return;

			// Lifetime of MemoryStream will be disposed in SetClipboardData method.
			pngMemoryStream = new System.IO.MemoryStream();
            // A single frame is encoded, and the open stream itself, not a byte array, is stored
            // under the PNG format.
            var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));
            encoder.Save(pngMemoryStream);
            dataObject.SetData(SHPenDataFomats_Png, pngMemoryStream, false);
        }

        public void SetTextData(System.Collections.ObjectModel.Collection<SHPenControl.IObjectControl> controls)
        {
            if (controls == null)
                return;

            // Only TextControl entries contribute text. A separator is added only once the text is
            // non-empty, so the parts "", "a", "b" give "a", a newline, then "b".
            string text = "";
            foreach (var control in controls)
            {
                if (control is SHPenControl.TextControl)
                {
                    string part = (((control as SHPenControl.TextControl).GetObjectData(true) as SHPenData.TextData)).Text;
                    if (!string.IsNullOrEmpty(text))
                        part = System.Environment.NewLine + part;
                    text += part;
                }
            }

            // If no text control contributed any text, no text format is set.
            if (!string.IsNullOrEmpty(text))
                dataObject.SetText(text);
        }

        /// <summary>
        /// Clipboard reflects the object that is held in the instance.
        /// </summary>
        public void SetClipboard()
        {
            // The clipboard calls run on the dispatcher's thread; when called from another thread,
            // Invoke blocks until the publish has finished.
            var dispatcher = SHPenUtility.PageCanvasUtility.GetDispatcher();
            if (dispatcher.CheckAccess())
            {
                SetClipboardData();
            }
            else
            {
                dispatcher.Invoke(
                    new Action
                (
                    delegate()
                    {
                        this.SetClipboardData();
                    }), new object[0]
                );
            }
        }

        private void SetClipboardData()
        {
            System.Windows.Clipboard.Clear();
            // The copy flag asks for the data to stay on the clipboard after the application
            // exits.
            System.Windows.Clipboard.SetDataObject(dataObject, true);

            // The stream is disposed only after SetDataObject has taken the data.
            if (pngMemoryStream != null)
            {
                pngMemoryStream.Dispose();
            }

            // Staging is reset so that the next round of Set* calls starts empty.
            dataObject = new System.Windows.DataObject();
            pngMemoryStream = null;
        }
    }
}
