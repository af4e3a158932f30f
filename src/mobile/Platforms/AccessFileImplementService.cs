/*
 * Saves a byte array as a file in the shared Downloads area through Android's MediaStore, then
 * offers an app chooser to open it. CreateFile finds the MIME type from the file extension. It
 * inserts a MediaStore row with the file's name, type and relative path, writes the bytes through
 * the ContentResolver, and passes the new content URI to OpenFile. OpenFile builds a view intent
 * from the application context and shows a toast if starting it throws.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using Android.Widget;
using com.albedex.velmevex.Services;
using Java.Net;
using System;
using System.IO;

namespace com.albedex.velmevex.mobile.Platforms
{
    public class AccessFileImplementService : IAccessFile
    {
        /// <summary>
        /// The file goes to Downloads/VelmeVex through MediaStore.Downloads. The MIME type is
        /// looked up from the file-name extension and is then used to open the file.
        /// </summary>
        public void CreateFile(string FileName, byte[] data)
        {
            var _mimeTypeMap = MimeTypeMap.Singleton;
            // For "report.pdf", GetExtension returns ".pdf"; the dot is stripped so the map is
            // asked for "pdf".
            var ext = System.IO.Path.GetExtension(FileName).TrimStart('.');
            var MimeType = _mimeTypeMap.GetMimeTypeFromExtension(ext);
            string FolderName = Android.OS.Environment.DirectoryDownloads + Java.IO.File.Separator + "VelmeVex";

            ContentValues values = new ContentValues();
            Android.Net.Uri uri = null;

            uri = MediaStore.Downloads.ExternalContentUri;
            values.Put(Android.Provider.MediaStore.IMediaColumns.DisplayName, FileName);
            values.Put(Android.Provider.MediaStore.IMediaColumns.MimeType, MimeType);
            values.Put(Android.Provider.MediaStore.IMediaColumns.RelativePath, FolderName);

            var contentResolver = Android.App.Application.Context.ContentResolver;
            Android.Net.Uri fileuri = contentResolver.Insert(uri, values);
            using (var content = contentResolver.OpenOutputStream(fileuri))
            {
                content.Write(data, 0, data.Length);
                content.Flush();
                content.Close();
            }

            OpenFile(fileuri, MimeType);
        }

        public void OpenFile(Android.Net.Uri uri, string mimeType)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            intent.AddFlags(ActivityFlags.NewTask);
            // Lets the app the user picks read the content URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            var chooserIntent = Intent.CreateChooser(intent, "Open with:");
            // The chooser is its own intent, so it also needs NewTask to start from the
            // application context rather than from an activity.
            chooserIntent.AddFlags(ActivityFlags.NewTask);
            
            try
            {
                Android.App.Application.Context.StartActivity(chooserIntent);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, "No application available to View PDF", ToastLength.Short).Show();
            }
        }
    }
}
