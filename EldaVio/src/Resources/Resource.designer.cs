#pragma warning disable 1591

namespace EldaVio
{
	/// <summary>
	///  All resources - written to match Resources/layout, drawable and values, as aapt would make them
	/// </summary>
	public partial class Resource
	{
		/// <summary>
		///  Drawable resources
		/// </summary>
		public partial class Drawable
		{
			// aapt resource value: 0x7f020000
			public const int btnvis10_iphone = 2130837504;
			// aapt resource value: 0x7f020001
			public const int btnvis11_iphone = 2130837505;
			// aapt resource value: 0x7f020002
			public const int btnvis20_iphone = 2130837506;
			// aapt resource value: 0x7f020003
			public const int btnvis21_iphone = 2130837507;
			// aapt resource value: 0x7f020004
			public const int btnvis30_iphone = 2130837508;
			// aapt resource value: 0x7f020005
			public const int btnvis31_iphone = 2130837509;
			// aapt resource value: 0x7f020006
			public const int btnvis34_iphone = 2130837510;
			// aapt resource value: 0x7f020007
			public const int btnvis35_iphone = 2130837511;
			// aapt resource value: 0x7f020008
			public const int help_animation = 2130837512;
			// aapt resource value: 0x7f020009
			public const int help_frame1 = 2130837513;
			// aapt resource value: 0x7f02000a
			public const int help_frame2 = 2130837514;
		}

		/// <summary>
		///  Id resources
		/// </summary>
		public partial class Id
		{
			// aapt resource value: 0x7f050000
			public const int btnHome = 2131034112;
			// aapt resource value: 0x7f050001
			public const int btnBack = 2131034113;
			// aapt resource value: 0x7f050002
			public const int btnSendAnotherEmail = 2131034114;
			// aapt resource value: 0x7f050003
			public const int btnVisualize = 2131034115;
			// aapt resource value: 0x7f050004
			public const int btnFindADoctor = 2131034116;
			// aapt resource value: 0x7f050005
			public const int btnAboutSyronex = 2131034117;
			// aapt resource value: 0x7f050006
			public const int vwActivityContainer = 2131034118;
			// aapt resource value: 0x7f050007
			public const int txtEmail = 2131034119;
			// aapt resource value: 0x7f050008
			public const int lblInvalidEmailFormat = 2131034120;
			// aapt resource value: 0x7f050009
			public const int btnSendEmail = 2131034121;
			// aapt resource value: 0x7f05000a
			public const int lnkPrivacyPolicy = 2131034122;
			// aapt resource value: 0x7f05000b
			public const int vwActivityIndicator = 2131034123;
			// aapt resource value: 0x7f05000c
			public const int imgRotatingLoader = 2131034124;
			// aapt resource value: 0x7f05000d
			public const int lblQuestion = 2131034125;
			// aapt resource value: 0x7f05000e
			public const int qol1 = 2131034126;
			// aapt resource value: 0x7f05000f
			public const int qol2 = 2131034127;
			// aapt resource value: 0x7f050010
			public const int qol3 = 2131034128;
			// aapt resource value: 0x7f050011
			public const int qol4 = 2131034129;
			// aapt resource value: 0x7f050012
			public const int qol5 = 2131034130;
			// aapt resource value: 0x7f050013
			public const int btnLeft = 2131034131;
			// aapt resource value: 0x7f050014
			public const int btnRight = 2131034132;
			// aapt resource value: 0x7f050015
			public const int btnSendQuestions = 2131034133;
			// aapt resource value: 0x7f050016
			public const int imagescontainer = 2131034134;
			// aapt resource value: 0x7f050017
			public const int beforebutton = 2131034135;
			// aapt resource value: 0x7f050018
			public const int photobefore = 2131034136;
			// aapt resource value: 0x7f050019
			public const int afterbutton = 2131034137;
			// aapt resource value: 0x7f05001a
			public const int photoafter = 2131034138;
			// aapt resource value: 0x7f05001b
			public const int lblUltra = 2131034139;
			// aapt resource value: 0x7f05001c
			public const int lblEtirsa = 2131034140;
			// aapt resource value: 0x7f05001d
			public const int lblLisa = 2131034141;
			// aapt resource value: 0x7f05001e
			public const int lblJill = 2131034142;
			// aapt resource value: 0x7f05001f
			public const int lblAbbey = 2131034143;
			// aapt resource value: 0x7f050020
			public const int lblLaura = 2131034144;
			// aapt resource value: 0x7f050021
			public const int lblLizette = 2131034145;
			// aapt resource value: 0x7f050022
			public const int btnBand1 = 2131034146;
			// aapt resource value: 0x7f050023
			public const int btnBand2 = 2131034147;
			// aapt resource value: 0x7f050024
			public const int btnBand3 = 2131034148;
			// aapt resource value: 0x7f050025
			public const int btnBand4 = 2131034149;
			// aapt resource value: 0x7f050026
			public const int btnBand5 = 2131034150;
			// aapt resource value: 0x7f050027
			public const int btnBand6 = 2131034151;
			// aapt resource value: 0x7f050028
			public const int contentFrame = 2131034152;
			// aapt resource value: 0x7f050029
			public const int lblFrameVersion = 2131034153;
			// aapt resource value: 0x7f05002a
			public const int btnInfoShowRight = 2131034154;
			// aapt resource value: 0x7f05002b
			public const int drawerISI = 2131034155;
			// aapt resource value: 0x7f05002c
			public const int isiHandle = 2131034156;
			// aapt resource value: 0x7f05002d
			public const int isiContent = 2131034157;
			// aapt resource value: 0x7f05002e
			public const int btnISIScrollDownImage = 2131034158;
			// aapt resource value: 0x7f05002f
			public const int btnISITapToClose = 2131034159;
			// aapt resource value: 0x7f050030
			public const int txtIsiContent = 2131034160;
			// aapt resource value: 0x7f050031
			public const int vfInfo = 2131034161;
			// aapt resource value: 0x7f050032
			public const int btnInfoCloseLeft = 2131034162;
			// aapt resource value: 0x7f050033
			public const int txtInfoContent = 2131034163;
			// aapt resource value: 0x7f050034
			public const int btnVisualizeNow = 2131034164;
			// aapt resource value: 0x7f050035
			public const int btnBeforeAfter = 2131034165;
			// aapt resource value: 0x7f050036
			public const int btnAskYourDoctor = 2131034166;
			// aapt resource value: 0x7f050037
			public const int btnTreatmentTips = 2131034167;
			// aapt resource value: 0x7f050038
			public const int contentTerms = 2131034168;
			// aapt resource value: 0x7f050039
			public const int scrollTerms = 2131034169;
			// aapt resource value: 0x7f05003a
			public const int txtTermsContent = 2131034170;
			// aapt resource value: 0x7f05003b
			public const int btnIUnderstand = 2131034171;
			// aapt resource value: 0x7f05003c
			public const int txtTipsParagraph = 2131034172;
			// aapt resource value: 0x7f05003d
			public const int ttQ1 = 2131034173;
			// aapt resource value: 0x7f05003e
			public const int ttQ2 = 2131034174;
			// aapt resource value: 0x7f05003f
			public const int ttQ3 = 2131034175;
			// aapt resource value: 0x7f050040
			public const int ttQ4 = 2131034176;
			// aapt resource value: 0x7f050041
			public const int ttQ5 = 2131034177;
			// aapt resource value: 0x7f050042
			public const int btnEmailResults = 2131034178;
			// aapt resource value: 0x7f050043
			public const int btnBrilliantDistinctions = 2131034179;
			// aapt resource value: 0x7f050044
			public const int txtValidateMsg = 2131034180;
			// aapt resource value: 0x7f050045
			public const int vwConfirmation = 2131034181;
			// aapt resource value: 0x7f050046
			public const int imgConfirmation = 2131034182;
			// aapt resource value: 0x7f050047
			public const int vwFlipper = 2131034183;
			// aapt resource value: 0x7f050048
			public const int btnHelp = 2131034184;
			// aapt resource value: 0x7f050049
			public const int btnReset = 2131034185;
			// aapt resource value: 0x7f05004a
			public const int vwHelp = 2131034186;
			// aapt resource value: 0x7f05004b
			public const int imgAnimation = 2131034187;
			// aapt resource value: 0x7f05004c
			public const int btnCloseHelp = 2131034188;
			// aapt resource value: 0x7f05004d
			public const int btnTakePhoto = 2131034189;
			// aapt resource value: 0x7f05004e
			public const int btnChoosePhoto = 2131034190;
			// aapt resource value: 0x7f05004f
			public const int progressTreatment = 2131034191;
			// aapt resource value: 0x7f050050
			public const int imgUploadArrows = 2131034192;
			// aapt resource value: 0x7f050051
			public const int txtMsg1 = 2131034193;
			// aapt resource value: 0x7f050052
			public const int txtMsg2 = 2131034194;
			// aapt resource value: 0x7f050053
			public const int txtMsg3 = 2131034195;
			// aapt resource value: 0x7f050054
			public const int btnSmileLines = 2131034196;
			// aapt resource value: 0x7f050055
			public const int btnVerticalLipLines = 2131034197;
			// aapt resource value: 0x7f050056
			public const int btnOralCommissures = 2131034198;
			// aapt resource value: 0x7f050057
			public const int btnMarionetteLines = 2131034199;
			// aapt resource value: 0x7f050058
			public const int btnSelectAll = 2131034200;
			// aapt resource value: 0x7f050059
			public const int btnClearAll = 2131034201;
			// aapt resource value: 0x7f05005a
			public const int btnContinue = 2131034202;
			// aapt resource value: 0x7f05005b
			public const int layHelpLoc2 = 2131034203;
			// aapt resource value: 0x7f05005c
			public const int btnVisualizerStart = 2131034204;
			// aapt resource value: 0x7f05005d
			public const int subImageSlider = 2131034205;
			// aapt resource value: 0x7f05005e
			public const int sliderinner = 2131034206;
			// aapt resource value: 0x7f05005f
			public const int beforevis = 2131034207;
			// aapt resource value: 0x7f050060
			public const int sliderouter = 2131034208;
			// aapt resource value: 0x7f050061
			public const int aftervis = 2131034209;
			// aapt resource value: 0x7f050062
			public const int overlay = 2131034210;
			// aapt resource value: 0x7f050063
			public const int beforelevelafter = 2131034211;
			// aapt resource value: 0x7f050064
			public const int levelmarker = 2131034212;
			// aapt resource value: 0x7f050065
			public const int btn1 = 2131034213;
			// aapt resource value: 0x7f050066
			public const int btn1active = 2131034214;
			// aapt resource value: 0x7f050067
			public const int btn2 = 2131034215;
			// aapt resource value: 0x7f050068
			public const int btn2active = 2131034216;
			// aapt resource value: 0x7f050069
			public const int btn3 = 2131034217;
			// aapt resource value: 0x7f05006a
			public const int btn3active = 2131034218;
			// aapt resource value: 0x7f05006b
			public const int btnSave = 2131034219;
			// aapt resource value: 0x7f05006c
			public const int helpscrim = 2131034220;
		}

		/// <summary>
		///  Layout resources
		/// </summary>
		public partial class Layout
		{
			// aapt resource value: 0x7f030000
			public const int AskYourDoctorEmailConfirmed = 2130903040;
			// aapt resource value: 0x7f030001
			public const int AskYourDoctorEmailResults = 2130903041;
			// aapt resource value: 0x7f030002
			public const int AskYourDoctorQuestions = 2130903042;
			// aapt resource value: 0x7f030003
			public const int BeforeAfterSlider = 2130903043;
			// aapt resource value: 0x7f030004
			public const int BeforeAfterStarted = 2130903044;
			// aapt resource value: 0x7f030005
			public const int Frame = 2130903045;
			// aapt resource value: 0x7f030006
			public const int HomeScreen = 2130903046;
			// aapt resource value: 0x7f030007
			public const int Terms = 2130903047;
			// aapt resource value: 0x7f030008
			public const int TreatmentTips = 2130903048;
			// aapt resource value: 0x7f030009
			public const int VisualizerComplete = 2130903049;
			// aapt resource value: 0x7f03000a
			public const int VisualizerEmailConfirmed = 2130903050;
			// aapt resource value: 0x7f03000b
			public const int VisualizerEmailResults = 2130903051;
			// aapt resource value: 0x7f03000c
			public const int VisualizerImage = 2130903052;
			// aapt resource value: 0x7f03000d
			public const int VisualizerPhoto = 2130903053;
			// aapt resource value: 0x7f03000e
			public const int VisualizerProgress = 2130903054;
			// aapt resource value: 0x7f03000f
			public const int VisualizerSelections = 2130903055;
			// aapt resource value: 0x7f030010
			public const int VisualizerStart = 2130903056;
			// aapt resource value: 0x7f030011
			public const int VisualizerTreatmentLayout = 2130903057;
		}

		/// <summary>
		///  String resources
		/// </summary>
		public partial class String
		{
			// aapt resource value: 0x7f040000
			public const int ApplicationName = 2130968576;
		}
	}
}
#pragma warning restore 1591
