/*
 * Page that is its own binding context, so its XAML binds the title and notice text exposed below,
 * read from the app's message resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ScheduleUp.Models;

namespace ScheduleUp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ThirdPartySoftware : ContentPage
	{
		public ThirdPartySoftware()
		{
			InitializeComponent();

			BindingContext = this;
		}

		public string ThirdPartySoftwareTitle => ApplicationMessages.Screen_ThirdPartySoftware_Title;

		public string ThirdPartySoftwareNotice => ApplicationMessages.Screen_ThirdPartySoftware_Notice;
	}
}
