/*
 * A test page that shows each barcode scan result in an alert and opens a file picker that allows
 * several files to be chosen when its button is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using Xamarin.Essentials;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageTest : ContentPage
    {
        public PageTest()
        {
            InitializeComponent();
        }


        void BarCode_OnScanResult(Result result)
        {
            // The scan result may be delivered off the UI thread, so the alert is marshalled to
            // the main thread before it is displayed.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("TEST", result.Text, "Ok");
            });
        }




        private async void Button_Clicked(object sender, EventArgs e)
        {

            var pickedFile = await FilePicker.PickMultipleAsync(new PickOptions
            {
                PickerTitle = "Selectionner fichiers",
                
                });


        }
    }
}
