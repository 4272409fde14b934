// The app's resource ids, as Xamarin.Android's build writes them into Resource.designer.cs from the files under Resources/.
// Layout ids start at 0x7F030034, which gives NativePointCellLayout 2130903095 (0x7F030037).
[assembly: global::Android.Runtime.ResourceDesignerAttribute("DalleNo.Droid.Resource", IsApplication=true)]

namespace DalleNo.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int background = 2130837504;
			public const int backway = 2130837505;
			public const int bigsmile_glasses = 2130837506;
			public const int bigsmile_glasses_drink = 2130837507;
			public const int blizzard = 2130837508;
			public const int book_sad = 2130837509;
			public const int book_smile = 2130837510;
			public const int buttoncancel = 2130837511;
			public const int buttonok = 2130837512;
			public const int cap = 2130837513;
			public const int cap_big_smile = 2130837514;
			public const int cap_sad = 2130837515;
			public const int cloud = 2130837516;
			public const int cloudly = 2130837517;
			public const int cloudy = 2130837518;
			public const int DalleNoLogo = 2130837519;
			public const int dizzy = 2130837520;
			public const int drink_big_smile = 2130837521;
			public const int drizzlemoon = 2130837522;
			public const int drizzlesun = 2130837523;
			public const int ear_muff_big_smile = 2130837524;
			public const int ear_muff_sad = 2130837525;
			public const int ear_muff_smile = 2130837526;
			public const int face_blizzard = 2130837527;
			public const int fear_umbrella = 2130837528;
			public const int fear_umbrella_light = 2130837529;
			public const int flash = 2130837530;
			public const int flashlightrain = 2130837531;
			public const int flashlightsnow = 2130837532;
			public const int flashlightsnowmoon = 2130837533;
			public const int flashmoderatesnow = 2130837534;
			public const int flashstrongrain = 2130837535;
			public const int fog = 2130837536;
			public const int fogice = 2130837537;
			public const int glasses = 2130837538;
			public const int hardrain = 2130837539;
			public const int ic_accept = 2130837540;
			public const int ic_decline = 2130837541;
			public const int ic_launcher_thumb_l = 2130837542;
			public const int ic_launcher_thumb_r = 2130837543;
			public const int ic_menu_bike = 2130837544;
			public const int ic_menu_car = 2130837545;
			public const int ic_menu_loc = 2130837546;
			public const int ic_menu_search = 2130837547;
			public const int ic_menu_step = 2130837548;
			public const int icon = 2130837549;
			public const int info_current_position = 2130837550;
			public const int info_search_position = 2130837551;
			public const int lightdizzle = 2130837552;
			public const int lightfog = 2130837553;
			public const int lightice = 2130837554;
			public const int lightrain = 2130837555;
			public const int lightrainmoon = 2130837556;
			public const int lightrainsnow = 2130837557;
			public const int lightrainsnowmoon = 2130837558;
			public const int lightrainsnowsun = 2130837559;
			public const int lightrainsun = 2130837560;
			public const int lightsnow = 2130837561;
			public const int lightsnowmoon = 2130837562;
			public const int lightsnowsun = 2130837563;
			public const int logo = 2130837564;
			public const int Logo_DalleNo_context = 2130837565;
			public const int Menu = 2130837566;
			public const int moderatedizzleice = 2130837567;
			public const int moderatefreezingrain = 2130837568;
			public const int moderateice = 2130837569;
			public const int moderaterain = 2130837570;
			public const int moderaterainmoon = 2130837571;
			public const int moderaterainsun = 2130837572;
			public const int moderatesnow = 2130837573;
			public const int moderatesnowmoon = 2130837574;
			public const int moderatesnowsun = 2130837575;
			public const int moon = 2130837576;
			public const int moonly = 2130837577;
			public const int pathyfrezzingdizzle = 2130837578;
			public const int pathyfrezzingdizzlemoon = 2130837579;
			public const int plane = 2130837580;
			public const int prop_rain = 2130837581;
			public const int prop_thunder = 2130837582;
			public const int rainsnow = 2130837583;
			public const int refresh = 2130837584;
			public const int save = 2130837585;
			public const int share = 2130837586;
			public const int sleepy = 2130837587;
			public const int smile = 2130837588;
			public const int splash = 2130837589;
			public const int strongdizzleice = 2130837590;
			public const int strongfreezingrain = 2130837591;
			public const int strongice = 2130837592;
			public const int strongrain = 2130837593;
			public const int strongrainmoon = 2130837594;
			public const int strongrainsun = 2130837595;
			public const int strongsnow = 2130837596;
			public const int strongsnowmoon = 2130837597;
			public const int strongsnowsun = 2130837598;
			public const int sun = 2130837599;
			public const int timeout = 2130837600;
			public const int umbrella = 2130837601;
			public const int umbrella_sad = 2130837602;
			public const int widget = 2130837603;
			public const int wind_1_E = 2130837604;
			public const int wind_1_N = 2130837605;
			public const int wind_1_NE = 2130837606;
			public const int wind_1_S = 2130837607;
			public const int wind_1_SE = 2130837608;
			public const int wind_1_W = 2130837609;
		}
		public partial class Layout
		{
			public const int MeteogramUITrackHeader = 2130903092;
			public const int NativeCellLayout = 2130903093;
			public const int NativeDetailsPointHeaderLayout = 2130903094;
			public const int NativePointCellLayout = 2130903095;
			public const int popup_circular_progressbar = 2130903096;
			public const int tabs = 2130903097;
			public const int toolbar = 2130903098;
			public const int widget_no_data = 2130903099;
			public const int widget_point = 2130903100;
			public const int widget_track = 2130903101;
		}
		public partial class Xml
		{
			public const int dalleno_widget = 2130968576;
		}
		public partial class Style
		{
			public const int DialogStyle = 2131034112;
			public const int MainTheme = 2131034113;
			public const int SplashTheme = 2131034114;
		}
		public partial class Id
		{
			public const int cellHour = 2131099648;
			public const int date = 2131099649;
			public const int DayContainer = 2131099650;
			public const int distance = 2131099651;
			public const int expect = 2131099652;
			public const int HeaderTitle = 2131099653;
			public const int imgPrecipitation = 2131099654;
			public const int imgWeatherIcon = 2131099655;
			public const int imgWind = 2131099656;
			public const int linearLayoutWeatherData = 2131099657;
			public const int pressure = 2131099658;
			public const int temperature = 2131099659;
			public const int textExpect = 2131099660;
			public const int textPressure = 2131099661;
			public const int textTemperature = 2131099662;
			public const int textWind = 2131099663;
			public const int toolbar = 2131099664;
			public const int weatherImage = 2131099665;
			public const int widget_day_name = 2131099666;
			public const int widget_hours = 2131099667;
			public const int widget_loc_name = 2131099668;
			public const int widget_spunit = 2131099669;
			public const int widget_tunit = 2131099670;
			public const int widget_years_page = 2131099671;
			public const int widget_yearT = 2131099672;
			public const int widgetdistance = 2131099673;
			public const int widgetprecipitation = 2131099674;
			public const int widgetpressuretextview = 2131099675;
			public const int widgetpressurevalue = 2131099676;
			public const int widgetweather = 2131099677;
			public const int widgetwind = 2131099678;
			public const int widgetwindunit = 2131099679;
			public const int widgetwindvalue = 2131099680;
			public const int wind = 2131099681;
			public const int windImage = 2131099682;
		}
	}
}
