/*
 * Lets the user pick an image for a custom field and turns it into a text value made of the file
 * name, a pipe, then the image as Base64. Tapping the button starts a chooser through Screen under
 * requestCode, so the pick result comes back to that activity under the same code.
 * SetCustomFieldValue takes the chosen Uri and builds the value. getFileName supplies the name
 * that both prefixes the value and chooses the compression format, and UpdateData binds the field
 * definition and clears any earlier value.
 */
using System;
using System.IO;
using System.Runtime;
using System.Text;
using Android;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using QuavoRo.DTO;
using QuavoRo.Network;
using QuavoRo.UI;
using Uri = Android.Net.Uri;


namespace QuavoRo.Droid
{
   public class FileCustomFieldView : LinearLayout
   {
      
      public View View { get; private set; }

      /// <summary>
      /// Empty until an image is picked; UpdateData resets it to empty.
      /// </summary>
      public string CustomFieldValue = "";

      public ProductDetailScreen Screen {get;set;}
      private CustomFieldDTO _customField;

      /// <summary>
      /// Set during construction to a random number plus index; the picker activity is started
      /// under this code.
      /// </summary>
      public int requestCode { get; set; }
      public int index {get; set;}
      
      TextView _titleTextView;

      public CustomFieldDTO CustomField
      {
         get
         {
            return this._customField;
         }
      }

      Button _btnPickFile;
      
      #region Contructor
      public FileCustomFieldView(Android.Content.Context context)
         : base(context)
      {
         Initialize(context);
      }
      
      public FileCustomFieldView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
      {
         Initialize(context);
      }

      public FileCustomFieldView(Android.Content.Context context, IAttributeSet attrs,
                                 int defStyle)
         : base(context, attrs, defStyle)
      {
         Initialize(context);
      }

      private void Initialize(Context context)
      {
         LayoutInflater inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
         View = inflater.Inflate(Resource.Layout.file_custom_field_view, this, true);
         
         _titleTextView = FindViewById<TextView>(Resource.Id.FileCustomFieldViewPickFileButton);
         // Random.Next excludes its upper bound, so the random part lies in 10000..19999 before
         // index is added.
         requestCode = new Random().Next(10000, 20000) + index;

         _btnPickFile = FindViewById<Button>(Resource.Id.FileCustomFieldViewPickFileButton);
         // Each tap opens a chooser for any image type with ACTION_GET_CONTENT; Screen must be set
         // before the first tap because the activity is started through it.
         _btnPickFile.Click += (c, d) => {
            Intent imageIntent = new Intent();
            imageIntent.SetType("image/*");
            imageIntent.SetAction(Intent.ActionGetContent);
            Screen.StartActivityForResult(Intent.CreateChooser(imageIntent, "Select photo"), requestCode);
         };
      }

      #endregion
      
      #region events
      
      #endregion
      
      #region Public
      
      /// <summary>
      /// Clearing CustomFieldValue here stops an image picked for a previous field from staying
      /// attached to the new one.
      /// </summary>
      public void UpdateData(CustomFieldDTO customField)
      {
         this._customField = customField;
         _titleTextView.Text = customField.Title;
         this.CustomFieldValue = "";
      }

      /// <summary>
      /// Decodes the image at uri, re-encodes it at quality 100 in a format chosen from the file
      /// extension, and stores fileName|Base64. For example "Photo.JPEG" lowercases to ".jpeg" and
      /// selects Jpeg, while an unknown or missing extension also falls back to Jpeg.
      /// </summary>
      public void SetCustomFieldValue(Android.Net.Uri uri)
      {
         Bitmap bitmap = MediaStore.Images.Media.GetBitmap(Screen.ContentResolver, uri);
         
         var fileName = getFileName(uri);

         Bitmap.CompressFormat type;
         switch (Path.GetExtension(fileName).ToLowerInvariant())
         {
            case ".png":
               type = Bitmap.CompressFormat.Png;
               break;
            
            case ".jpg":
            case ".jpeg":
               type = Bitmap.CompressFormat.Jpeg;  
               break;
                  
            case ".webp":
               type = Bitmap.CompressFormat.Webp;
               break;
                  
            default:
               type = Bitmap.CompressFormat.Jpeg;
               break;
         }
               
         var stream = new MemoryStream();
         bitmap.Compress(type, 100, stream);
         // Recycle frees the bitmap's pixel memory once the compressed bytes are in the stream,
         // before the Base64 copy is made.
         bitmap.Recycle();
         bitmap = null;
                  
         var imageBytes = stream.ToArray();
         var imageStr = Convert.ToBase64String(imageBytes);
               
         this.CustomFieldValue =  fileName + "|" + imageStr.Replace("\n", "").Replace("\r", "");
      }

      /// <summary>
      /// For content URIs the name comes from the DisplayName column of the first row the content
      /// resolver returns. Otherwise, or when that yields nothing, it is the last segment of the
      /// URI path, so "/sdcard/pics/a.png" gives "a.png" and a path with no slash is returned
      /// whole.
      /// </summary>
      public string getFileName(Uri uri)
      {
         string result = null;
         if (uri.Scheme.Equals("content"))
         {
            ICursor cursor = Screen.ContentResolver.Query(uri, null, null, null, null);
            try
            {
               if (cursor != null && cursor.MoveToFirst())
               {
                  result = cursor.GetString(cursor.GetColumnIndex(MediaStore.Images.ImageColumns.DisplayName));
               }
            }
            finally
            {
               // Closed in finally so the cursor is released even if reading the column throws.
               cursor?.Close();
            }
         }
         if (result == null)
         {
            result = uri.Path;
            var cut = result.LastIndexOf('/');
            
            if (cut != -1)
               result = result.Substring(cut + 1);
         }
         return result;
      }

      #endregion
      
   }
}
