/*
 * Decodes a base64 string bound from the view into an image source, so stored pictures can be
 * shown; a null string gives no image, and converting back is refused.
 */
using System;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class ConverterBase64ImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            string base64Image = (string)value;
            if (base64Image == null) return null;
            var imageBytes = System.Convert.FromBase64String(base64Image);
            // The bytes are decoded once, and each time the image source runs the factory it gets
            // a fresh stream over those same bytes.
            return ImageSource.FromStream(() => new System.IO.MemoryStream(imageBytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
