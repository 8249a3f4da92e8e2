#pragma warning disable 1591

namespace Dalberex.Droid {
    
    
    /// <summary>
    ///  Contains all generated references to resources in the application.
    /// </summary>
    public partial class Resource {
        
        /// <summary>
        ///  Contains all generated drawables in the application.
        /// </summary>
        public partial class Drawable {
            
            public const int abc_ab_share_pack_mtrl_alpha = 2131165190;
            
            public const int abc_action_bar_item_background_material = 2131165191;
            
            public const int abc_btn_borderless_material = 2131165192;
            
            public const int abc_btn_check_material = 2131165193;
            
            public const int abc_btn_check_material_anim = 2131165194;
            
            public const int abc_btn_check_to_on_mtrl_000 = 2131165195;
            
            public const int abc_btn_check_to_on_mtrl_015 = 2131165196;
            
            public const int abc_btn_colored_material = 2131165197;
            
            public const int abc_btn_default_mtrl_shape = 2131165198;
            
            public const int abc_btn_radio_material = 2131165199;
            
            public const int abc_btn_radio_material_anim = 2131165200;
            
            public const int abc_btn_radio_to_on_mtrl_000 = 2131165201;
            
            public const int abc_btn_radio_to_on_mtrl_015 = 2131165202;
            
            public const int abc_btn_switch_to_on_mtrl_00001 = 2131165203;
            
            public const int abc_btn_switch_to_on_mtrl_00012 = 2131165204;
            
            public const int abc_cab_background_internal_bg = 2131165205;
            
            public const int abc_cab_background_top_material = 2131165206;
            
            public const int abc_cab_background_top_mtrl_alpha = 2131165207;
            
            public const int abc_control_background_material = 2131165208;
            
            public const int abc_dialog_material_background = 2131165209;
            
            public const int abc_edit_text_material = 2131165210;
            
            public const int abc_ic_ab_back_material = 2131165211;
            
            public const int abc_ic_arrow_drop_right_black_24dp = 2131165212;
            
            public const int abc_ic_clear_material = 2131165213;
            
            public const int abc_ic_commit_search_api_mtrl_alpha = 2131165214;
            
            public const int abc_ic_go_search_api_material = 2131165215;
            
            public const int abc_ic_menu_copy_mtrl_am_alpha = 2131165216;
            
            public const int abc_ic_menu_cut_mtrl_alpha = 2131165217;
            
            public const int abc_ic_menu_overflow_material = 2131165218;
            
            public const int abc_ic_menu_paste_mtrl_am_alpha = 2131165219;
            
            public const int abc_ic_menu_selectall_mtrl_alpha = 2131165220;
            
            public const int abc_ic_menu_share_mtrl_alpha = 2131165221;
            
            public const int abc_ic_search_api_material = 2131165222;
            
            public const int abc_ic_voice_search_api_material = 2131165223;
            
            public const int abc_item_background_holo_dark = 2131165224;
            
            public const int abc_item_background_holo_light = 2131165225;
            
            public const int abc_list_divider_material = 2131165226;
            
            public const int abc_list_divider_mtrl_alpha = 2131165227;
            
            public const int abc_list_focused_holo = 2131165228;
            
            public const int abc_list_longpressed_holo = 2131165229;
            
            public const int abc_list_pressed_holo_dark = 2131165230;
            
            public const int abc_list_pressed_holo_light = 2131165231;
            
            public const int abc_list_selector_background_transition_holo_dark = 2131165232;
            
            public const int abc_list_selector_background_transition_holo_light = 2131165233;
            
            public const int abc_list_selector_disabled_holo_dark = 2131165234;
            
            public const int abc_list_selector_disabled_holo_light = 2131165235;
            
            public const int abc_list_selector_holo_dark = 2131165236;
            
            public const int abc_list_selector_holo_light = 2131165237;
            
            public const int abc_menu_hardkey_panel_mtrl_mult = 2131165238;
            
            public const int abc_popup_background_mtrl_mult = 2131165239;
            
            public const int abc_ratingbar_indicator_material = 2131165240;
            
            public const int abc_ratingbar_material = 2131165241;
            
            public const int abc_ratingbar_small_material = 2131165242;
            
            public const int abc_scrubber_control_off_mtrl_alpha = 2131165243;
            
            public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131165244;
            
            public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131165245;
            
            public const int abc_scrubber_primary_mtrl_alpha = 2131165246;
            
            public const int abc_scrubber_track_mtrl_alpha = 2131165247;
            
            public const int abc_seekbar_thumb_material = 2131165248;
            
            public const int abc_seekbar_tick_mark_material = 2131165249;
            
            public const int abc_seekbar_track_material = 2131165250;
            
            public const int abc_spinner_mtrl_am_alpha = 2131165251;
            
            public const int abc_spinner_textfield_background_material = 2131165252;
            
            public const int abc_star_black_48dp = 2131165253;
            
            public const int abc_star_half_black_48dp = 2131165254;
            
            public const int abc_switch_thumb_material = 2131165255;
            
            public const int abc_switch_track_mtrl_alpha = 2131165256;
            
            public const int abc_tab_indicator_material = 2131165257;
            
            public const int abc_tab_indicator_mtrl_alpha = 2131165258;
            
            public const int abc_text_cursor_material = 2131165259;
            
            public const int abc_text_select_handle_left_mtrl = 2131165260;
            
            public const int abc_text_select_handle_middle_mtrl = 2131165261;
            
            public const int abc_text_select_handle_right_mtrl = 2131165262;
            
            public const int abc_textfield_activated_mtrl_alpha = 2131165263;
            
            public const int abc_textfield_default_mtrl_alpha = 2131165264;
            
            public const int abc_textfield_search_activated_mtrl_alpha = 2131165265;
            
            public const int abc_textfield_search_default_mtrl_alpha = 2131165266;
            
            public const int abc_textfield_search_material = 2131165267;
            
            public const int abc_vector_test = 2131165268;
            
            public const int ac = 2131165269;
            
            public const int activated_referral_banner_ext = 2131165270;
            
            public const int Add = 2131165271;
            
            public const int add_cars = 2131165272;
            
            public const int alert = 2131165273;
            
            public const int elmelia_insurance_banner = 2131165274;
            
            public const int elmelia_insurance_shield = 2131165275;
            
            public const int elmelia_shield = 2131165276;
            
            public const int elmelia_typeface = 2131165277;
            
            public const int elmelia_typeface_blue = 2131165278;
            
            public const int AppRedBack = 2131165279;
            
            public const int AppWhiteBack = 2131165280;
            
            public const int arabic_language_circle_icon = 2131165281;
            
            public const int ArabicRedDalberexLogo = 2131165282;
            
            public const int Ararrow_details = 2131165283;
            
            public const int arrow_details = 2131165284;
            
            public const int arrow_left = 2131165285;
            
            public const int arrow_left_red = 2131165286;
            
            public const int arrow_left_red_3 = 2131165287;
            
            public const int arrow_right_black_2 = 2131165288;
            
            public const int arrow_right_red_3 = 2131165289;
            
            public const int arrow_right_white_2 = 2131165290;
            
            public const int Avatar1 = 2131165291;
            
            public const int Avatar10 = 2131165292;
            
            public const int Avatar11 = 2131165293;
            
            public const int Avatar12 = 2131165294;
            
            public const int Avatar13 = 2131165295;
            
            public const int Avatar14 = 2131165296;
            
            public const int Avatar15 = 2131165297;
            
            public const int Avatar16 = 2131165298;
            
            public const int Avatar17 = 2131165299;
            
            public const int Avatar18 = 2131165300;
            
            public const int Avatar19 = 2131165301;
            
            public const int Avatar2 = 2131165302;
            
            public const int Avatar20 = 2131165303;
            
            public const int Avatar21 = 2131165304;
            
            public const int Avatar22 = 2131165305;
            
            public const int Avatar23 = 2131165306;
            
            public const int Avatar24 = 2131165307;
            
            public const int Avatar25 = 2131165308;
            
            public const int Avatar26 = 2131165309;
            
            public const int Avatar27 = 2131165310;
            
            public const int Avatar28 = 2131165311;
            
            public const int Avatar29 = 2131165312;
            
            public const int Avatar3 = 2131165313;
            
            public const int Avatar30 = 2131165314;
            
            public const int Avatar4 = 2131165315;
            
            public const int Avatar5 = 2131165316;
            
            public const int Avatar6 = 2131165317;
            
            public const int Avatar7 = 2131165318;
            
            public const int Avatar8 = 2131165319;
            
            public const int Avatar9 = 2131165320;
            
            public const int avatar_empty_profile_image = 2131165321;
            
            public const int avd_hide_password = 2131165322;
            
            public const int avd_show_password = 2131165323;
            
            public const int back = 2131165324;
            
            public const int bike_rack = 2131165325;
            
            public const int Bitmap = 2131165326;
            
            public const int black_arrow_right = 2131165327;
            
            public const int bookingNumberIcon = 2131165328;
            
            public const int bronze = 2131165329;
            
            public const int bronze_badge = 2131165330;
            
            public const int bronzeBarEn = 2131165332;
            
            public const int bronzeBarAr = 2131165331;
            
            public const int browse_car_placeholder = 2131165333;
            
            public const int btn_checkbox_checked_mtrl = 2131165334;
            
            public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131165335;
            
            public const int btn_checkbox_unchecked_mtrl = 2131165336;
            
            public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131165337;
            
            public const int btn_radio_off_mtrl = 2131165338;
            
            public const int btn_radio_off_to_on_mtrl_animation = 2131165339;
            
            public const int btn_radio_on_mtrl = 2131165340;
            
            public const int btn_radio_on_to_off_mtrl_animation = 2131165341;
            
            public const int ca_photos_new = 2131165342;
            
            public const int cal = 2131165343;
            
            public const int calendar = 2131165344;
            
            public const int calendar_datepicker_icon = 2131165345;
            
            public const int calendar_red = 2131165346;
            
            public const int calendar_white = 2131165347;
            
            public const int calendar_with_red = 2131165348;
            
            public const int calender_gray_icon = 2131165349;
            
            public const int call = 2131165350;
            
            public const int call_me_icon = 2131165351;
            
            public const int call_support = 2131165352;
            
            public const int call_support_black = 2131165353;
            
            public const int call_support_icon = 2131165354;
            
            public const int call_white = 2131165355;
            
            public const int cameraa = 2131165356;
            
            public const int Cancel = 2131165357;
            
            public const int cannot_deliver_to_location_icon = 2131165358;
            
            public const int car = 2131165359;
            
            public const int car_01 = 2131165360;
            
            public const int car_02 = 2131165361;
            
            public const int car_03 = 2131165362;
            
            public const int car_04 = 2131165363;
            
            public const int car_2 = 2131165364;
            
            public const int car_delivery_approved = 2131165365;
            
            public const int car_delivery_menu_icon = 2131165366;
            
            public const int car_delivery_new = 2131165367;
            
            public const int car_details_approved = 2131165368;
            
            public const int car_details_new = 2131165369;
            
            public const int car_details_rejected = 2131165370;
            
            public const int car_features_approved = 2131165371;
            
            public const int car_features_new = 2131165372;
            
            public const int car_front_example = 2131165373;
            
            public const int car_inbox = 2131165374;
            
            public const int car_interior_example = 2131165375;
            
            public const int car_key = 2131165376;
            
            public const int car_keys = 2131165377;
            
            public const int car_license_approved = 2131165378;
            
            public const int car_license_new = 2131165379;
            
            public const int car_location_delivery_icon = 2131165380;
            
            public const int car_menu = 2131165381;
            
            public const int car_owner = 2131165382;
            
            public const int car_photos_approved = 2131165383;
            
            public const int car_seat = 2131165384;
            
            public const int car_side_example = 2131165385;
            
            public const int card = 2131165386;
            
            public const int cars = 2131165387;
            
            public const int cash_stack = 2131165388;
            
            public const int cc = 2131165389;
            
            public const int cd_player = 2131165390;
            
            public const int change_language_icon = 2131165391;
            
            public const int charger = 2131165392;
            
            public const int chat = 2131165393;
            
            public const int chat_bubble = 2131165394;
            
            public const int chat_menu = 2131165395;
            
            public const int city = 2131165396;
            
            public const int city_road = 2131165397;
            
            public const int clear_button_icon = 2131165398;
            
            public const int clock_blue = 2131165399;
            
            public const int clock_red = 2131165400;
            
            public const int cloud_yellow = 2131165401;
            
            public const int coins = 2131165402;
            
            public const int collapse_arrow = 2131165403;
            
            public const int common_full_open_on_phone = 2131165404;
            
            public const int common_google_signin_btn_icon_dark = 2131165405;
            
            public const int common_google_signin_btn_icon_dark_focused = 2131165406;
            
            public const int common_google_signin_btn_icon_dark_normal = 2131165407;
            
            public const int common_google_signin_btn_icon_dark_normal_background = 2131165408;
            
            public const int common_google_signin_btn_icon_disabled = 2131165409;
            
            public const int common_google_signin_btn_icon_light = 2131165410;
            
            public const int common_google_signin_btn_icon_light_focused = 2131165411;
            
            public const int common_google_signin_btn_icon_light_normal = 2131165412;
            
            public const int common_google_signin_btn_icon_light_normal_background = 2131165413;
            
            public const int common_google_signin_btn_text_dark = 2131165414;
            
            public const int common_google_signin_btn_text_dark_focused = 2131165415;
            
            public const int common_google_signin_btn_text_dark_normal = 2131165416;
            
            public const int common_google_signin_btn_text_dark_normal_background = 2131165417;
            
            public const int common_google_signin_btn_text_disabled = 2131165418;
            
            public const int common_google_signin_btn_text_light = 2131165419;
            
            public const int common_google_signin_btn_text_light_focused = 2131165420;
            
            public const int common_google_signin_btn_text_light_normal = 2131165421;
            
            public const int common_google_signin_btn_text_light_normal_background = 2131165422;
            
            public const int contact_support_icon = 2131165423;
            
            public const int contact_us_banner = 2131165424;
            
            public const int contract = 2131165425;
            
            public const int counter_grey = 2131165426;
            
            public const int counter_red = 2131165427;
            
            public const int counter_white = 2131165428;
            
            public const int credit_card = 2131165429;
            
            public const int credit_card_logo = 2131165430;
            
            public const int crop_image_menu_flip = 2131165431;
            
            public const int crop_image_menu_rotate_left = 2131165432;
            
            public const int crop_image_menu_rotate_right = 2131165433;
            
            public const int cross = 2131165434;
            
            public const int currency_inbox = 2131165435;
            
            public const int current_location = 2131165436;
            
            public const int current_location_white = 2131165437;
            
            public const int daily_insurance = 2131165438;
            
            public const int darkgray_search_icon = 2131165439;
            
            public const int dashboard_icon = 2131165440;
            
            public const int defult_pick = 2131165441;
            
            public const int delete = 2131165442;
            
            public const int delievery_white_icon = 2131165443;
            
            public const int delievery_yellow_icon = 2131165444;
            
            public const int deliveryAvailabilityIcon = 2131165445;
            
            public const int description = 2131165446;
            
            public const int design_fab_background = 2131165447;
            
            public const int design_ic_visibility = 2131165448;
            
            public const int design_ic_visibility_off = 2131165449;
            
            public const int design_password_eye = 2131165450;
            
            public const int design_snackbar_background = 2131165451;
            
            public const int details = 2131165452;
            
            public const int direct_billing_purple = 2131165453;
            
            public const int direct_billing_red = 2131165454;
            
            public const int direct_billing_white = 2131165455;
            
            public const int document = 2131165456;
            
            public const int down = 2131165457;
            
            public const int down_arrow = 2131165458;
            
            public const int download = 2131165459;
            
            public const int driver = 2131165460;
            
            public const int driving_license_image_example = 2131165461;
            
            public const int drop = 2131165462;
            
            public const int drop_down_arrow = 2131165463;
            
            public const int dropoff_car_location = 2131165464;
            
            public const int droppoff_delivery_location = 2131165465;
            
            public const int dalberex = 2131165466;
            
            public const int dalberex__background = 2131165467;
            
            public const int dalberex_black = 2131165468;
            
            public const int dalberex_credit = 2131165469;
            
            public const int dalberex_direct = 2131165470;
            
            public const int dalberex_logo = 2131165471;
            
            public const int dalberex_logo_intro = 2131165472;
            
            public const int dalberex_logo_landing = 2131165473;
            
            public const int dalberex_logo_register = 2131165474;
            
            public const int dalberex_red = 2131165475;
            
            public const int dalberex_uber_logo = 2131165476;
            
            public const int dalberex_y = 2131165477;
            
            public const int dalberex_y_logo = 2131165478;
            
            public const int DalberexBlack = 2131165479;
            
            public const int DalberexDirect = 2131165480;
            
            public const int DalberexIO = 2131165481;
            
            public const int drarino_license_big_icon = 2131165482;
            
            public const int DalberexRed = 2131165483;
            
            public const int DalberexY = 2131165484;
            
            public const int earnings = 2131165485;
            
            public const int edit_icon = 2131165486;
            
            public const int edit_selected_filter = 2131165487;
            
            public const int editvehiclemenu_insurance = 2131165488;
            
            public const int egyptian_credit_card = 2131165489;
            
            public const int empty_car_details_img = 2131165490;
            
            public const int empty_car_list = 2131165491;
            
            public const int empty_car_list_icon = 2131165492;
            
            public const int empty_cars_background = 2131165493;
            
            public const int empty_image_avatar = 2131165494;
            
            public const int englishRedDalberexLogo = 2131165495;
            
            public const int expired = 2131165496;
            
            public const int extra_kmPackage = 2131165497;
            
            public const int extra_kmPackageInfo = 2131165498;
            
            public const int extra_tyre = 2131165499;
            
            public const int eye_gray_icon = 2131165500;
            
            public const int facebook = 2131165501;
            
            public const int facebook_blue = 2131165502;
            
            public const int facebook_gray = 2131165503;
            
            public const int facebook_icon = 2131165504;
            
            public const int facebookLogo = 2131165505;
            
            public const int faq = 2131165506;
            
            public const int fawry = 2131165507;
            
            public const int fawry_horizontal_english = 2131165508;
            
            public const int fawry_logo = 2131165509;
            
            public const int fawry_new_icon = 2131165510;
            
            public const int filter_black = 2131165511;
            
            public const int filters_popup_icons = 2131165512;
            
            public const int fire_extinguisher = 2131165513;
            
            public const int first_aid_kit = 2131165514;
            
            public const int flag_eg = 2131165515;
            
            public const int forgot_password_lock = 2131165516;
            
            public const int forward = 2131165517;
            
            public const int from_to = 2131165518;
            
            public const int fuel = 2131165519;
            
            public const int fuel_level_red = 2131165520;
            
            public const int gift = 2131165521;
            
            public const int gift_box = 2131165522;
            
            public const int globe = 2131165523;
            
            public const int gold = 2131165524;
            
            public const int gold_badge = 2131165525;
            
            public const int google = 2131165526;
            
            public const int google_plus = 2131165527;
            
            public const int googleg_disabled_color_18 = 2131165528;
            
            public const int googleg_standard_color_18 = 2131165529;
            
            public const int googleLogo = 2131165530;
            
            public const int gray_arrow_right = 2131165531;
            
            public const int gray_arrow_to_right = 2131165532;
            
            public const int gray_bottom_arrow = 2131165533;
            
            public const int gray_call_support_icon = 2131165534;
            
            public const int gray_close_icon = 2131165535;
            
            public const int gray_driving_license_icon = 2131165536;
            
            public const int gray_identification_icon = 2131165537;
            
            public const int gray_profile_picture_icon = 2131165538;
            
            public const int gray_progress_bar = 2131165539;
            
            public const int gray_search_icon = 2131165540;
            
            public const int greenCashIcon = 2131165541;
            
            public const int guest_inbox = 2131165542;
            
            public const int guest_payments = 2131165543;
            
            public const int guest_trips = 2131165544;
            
            public const int half_half_star = 2131165545;
            
            public const int help_center_add_photo = 2131165546;
            
            public const int help_center_general_inquiry = 2131165547;
            
            public const int help_center_suggest = 2131165548;
            
            public const int help_center_support_messages = 2131165549;
            
            public const int hintOverlay_browseVehicleList_sortButton = 2131165550;
            
            public const int hintOverlay_browseVehicleList_sortButton_ar = 2131165551;
            
            public const int hintOverlay_browseVehicleList_tripsAccepted = 2131165552;
            
            public const int hintOverlay_browseVehicleList_tripsAccepted_ar = 2131165553;
            
            public const int hintOverlay_browseVehicleList_tripsPending = 2131165554;
            
            public const int hintOverlay_browseVehicleList_tripsPending_ar = 2131165555;
            
            public const int hintOverlay_browseVehicleList_tripsUpcoming = 2131165556;
            
            public const int hintOverlay_browseVehicleList_tripsUpcoming_ar = 2131165557;
            
            public const int hintOverlay_driverTripsDetailsPage_callOwner = 2131165558;
            
            public const int hintOverlay_driverTripsDetailsPage_callOwner_ar = 2131165559;
            
            public const int hintOverlay_driverTripsPage_tripsAccepted = 2131165560;
            
            public const int hintOverlay_driverTripsPage_tripsAccepted_ar = 2131165561;
            
            public const int hintOverlay_driverTripsPage_tripsPending = 2131165562;
            
            public const int hintOverlay_driverTripsPage_tripsPending_ar = 2131165563;
            
            public const int hintOverlay_driverTripsPage_tripsUpcoming = 2131165564;
            
            public const int hintOverlay_driverTripsPage_tripsUpcoming_ar = 2131165565;
            
            public const int hintOverlay_ownerTripsPage_tripsPending = 2131165566;
            
            public const int hintOverlay_ownerTripsPage_tripsPending_ar = 2131165567;
            
            public const int hintOverlay_tripsPage_TripsPending = 2131165568;
            
            public const int hintOverlay_tripsPage_TripsPending_ar = 2131165569;
            
            public const int hintOverlay_vehicleDetailsPage_carPricing = 2131165570;
            
            public const int hintOverlay_vehicleDetailsPage_carPricing_ar = 2131165571;
            
            public const int hintOverlay_vehicleListPage_addMoreCars = 2131165572;
            
            public const int hintOverlay_vehicleListPage_addMoreCars_ar = 2131165573;
            
            public const int hintOverlay_vehicleListPage_attentionCars = 2131165574;
            
            public const int hintOverlay_vehicleListPage_attentionCars_ar = 2131165575;
            
            public const int hintOverlay_vehicleListPage_tripsPending = 2131165576;
            
            public const int hintOverlay_vehicleListPage_tripsPending_ar = 2131165577;
            
            public const int history = 2131165578;
            
            public const int ic_arrow_back = 2131165579;
            
            public const int ic_arrow_down_24dp = 2131165580;
            
            public const int ic_camera = 2131165581;
            
            public const int ic_clock_black_24dp = 2131165582;
            
            public const int ic_gallary = 2131165583;
            
            public const int ic_keyboard_black_24dp = 2131165584;
            
            public const int ic_launcher = 2131165585;
            
            public const int ic_mtrl_checked_circle = 2131165586;
            
            public const int ic_mtrl_chip_checked_black = 2131165587;
            
            public const int ic_mtrl_chip_checked_circle = 2131165588;
            
            public const int ic_mtrl_chip_close_circle = 2131165589;
            
            public const int icon = 2131165590;
            
            public const int id_card_red = 2131165591;
            
            public const int id_new = 2131165592;
            
            public const int id_new_tick = 2131165593;
            
            public const int identification_big_icon = 2131165594;
            
            public const int image = 2131165595;
            
            public const int inbox = 2131165596;
            
            public const int incurance_approved = 2131165597;
            
            public const int info = 2131165598;
            
            public const int info_circle = 2131165599;
            
            public const int info_extra = 2131165600;
            
            public const int info_extra_tick = 2131165601;
            
            public const int info_gray_icon = 2131165602;
            
            public const int info_icon = 2131165603;
            
            public const int input_layout_drop_down_icon = 2131165604;
            
            public const int inputlayout_togglecollapseicon = 2131165605;
            
            public const int inputlayout_togglevisibleicon = 2131165606;
            
            public const int inspection = 2131165607;
            
            public const int instructions_icon = 2131165608;
            
            public const int insurance = 2131165609;
            
            public const int insurance_new = 2131165610;
            
            public const int int_credit_card = 2131165611;
            
            public const int intro1_mobile_big_image = 2131165612;
            
            public const int intro2_mobile_big_image = 2131165613;
            
            public const int landing_background = 2131165614;
            
            public const int leather_seats = 2131165615;
            
            public const int left_arrow = 2131165616;
            
            public const int left_white = 2131165617;
            
            public const int licence_new = 2131165618;
            
            public const int licence_new_tick = 2131165619;
            
            public const int license = 2131165620;
            
            public const int like_empty = 2131165621;
            
            public const int like_full = 2131165622;
            
            public const int line_description = 2131165623;
            
            public const int line_description_ar = 2131165624;
            
            public const int linkedin_blue = 2131165625;
            
            public const int linkedin_gray = 2131165626;
            
            public const int list_red_icon = 2131165627;
            
            public const int locate_red = 2131165628;
            
            public const int location = 2131165629;
            
            public const int location_gray_icon = 2131165630;
            
            public const int location_gray_icon2 = 2131165631;
            
            public const int location_to_location_icon = 2131165632;
            
            public const int locationIcon = 2131165633;
            
            public const int lock_gray_icon = 2131165634;
            
            public const int log = 2131165635;
            
            public const int login_big_image = 2131165636;
            
            public const int magnifying_glass = 2131165637;
            
            public const int man_holding_coin = 2131165638;
            
            public const int map_red_icon = 2131165639;
            
            public const int material_cursor_drawable = 2131165640;
            
            public const int material_ic_calendar_black_24dp = 2131165641;
            
            public const int material_ic_clear_black_24dp = 2131165642;
            
            public const int material_ic_edit_black_24dp = 2131165643;
            
            public const int material_ic_keyboard_arrow_left_black_24dp = 2131165644;
            
            public const int material_ic_keyboard_arrow_next_black_24dp = 2131165645;
            
            public const int material_ic_keyboard_arrow_previous_black_24dp = 2131165646;
            
            public const int material_ic_keyboard_arrow_right_black_24dp = 2131165647;
            
            public const int material_ic_menu_arrow_down_black_24dp = 2131165648;
            
            public const int material_ic_menu_arrow_up_black_24dp = 2131165649;
            
            public const int medal = 2131165650;
            
            public const int medal_bronze = 2131165651;
            
            public const int medal_gold = 2131165652;
            
            public const int medal_platinum = 2131165653;
            
            public const int medal_silver = 2131165654;
            
            public const int menu = 2131165655;
            
            public const int message = 2131165656;
            
            public const int metro_help = 2131165657;
            
            public const int milage_red = 2131165658;
            
            public const int miney = 2131165659;
            
            public const int model = 2131165660;
            
            public const int money = 2131165661;
            
            public const int msgs_icon = 2131165662;
            
            public const int mtrl_dialog_background = 2131165663;
            
            public const int mtrl_dropdown_arrow = 2131165664;
            
            public const int mtrl_ic_arrow_drop_down = 2131165665;
            
            public const int mtrl_ic_arrow_drop_up = 2131165666;
            
            public const int mtrl_ic_cancel = 2131165667;
            
            public const int mtrl_ic_error = 2131165668;
            
            public const int mtrl_navigation_bar_item_background = 2131165669;
            
            public const int mtrl_popupmenu_background = 2131165670;
            
            public const int mtrl_popupmenu_background_dark = 2131165671;
            
            public const int mtrl_tabs_default_indicator = 2131165672;
            
            public const int Alredor = 2131165673;
            
            public const int navigation_empty_icon = 2131165674;
            
            public const int Next = 2131165675;
            
            public const int no_earnings_no_payments = 2131165676;
            
            public const int no_message_bigIcon = 2131165677;
            
            public const int no_messages_empty = 2131165678;
            
            public const int no_payments_big_icon = 2131165679;
            
            public const int no_trip_big_icon = 2131165680;
            
            public const int no_trips = 2131165681;
            
            public const int non_smoking = 2131165682;
            
            public const int noresult_available_big = 2131165683;
            
            public const int noreview_icon = 2131165684;
            
            public const int notification_action_background = 2131165685;
            
            public const int notification_bg = 2131165686;
            
            public const int notification_bg_low = 2131165687;
            
            public const int notification_bg_low_normal = 2131165688;
            
            public const int notification_bg_low_pressed = 2131165689;
            
            public const int notification_bg_normal = 2131165690;
            
            public const int notification_bg_normal_pressed = 2131165691;
            
            public const int notification_icon_background = 2131165692;
            
            public const int notification_template_icon_bg = 2131165693;
            
            public const int notification_template_icon_low_bg = 2131165694;
            
            public const int notification_tile_bg = 2131165695;
            
            public const int notify_panel_notification_icon_bg = 2131165696;
            
            public const int oneDayRentalIcon = 2131165697;
            
            public const int open_menu = 2131165698;
            
            public const int other_location_delivery_icon = 2131165699;
            
            public const int own_insurance_banner = 2131165700;
            
            public const int pay_and_reimburse_purple = 2131165701;
            
            public const int pay_and_reimburse_white = 2131165702;
            
            public const int payment_method_big_icon = 2131165703;
            
            public const int payment_new = 2131165704;
            
            public const int payment_new_tick = 2131165705;
            
            public const int pdf_icon = 2131165706;
            
            public const int pending = 2131165707;
            
            public const int personal_insurance_shield = 2131165708;
            
            public const int personal_sword = 2131165709;
            
            public const int photo_delete = 2131165710;
            
            public const int photo_retake = 2131165711;
            
            public const int photo_trash = 2131165712;
            
            public const int photos = 2131165713;
            
            public const int pick = 2131165714;
            
            public const int pickup_car_location = 2131165715;
            
            public const int pickup_delivery_location = 2131165716;
            
            public const int pilotcalendar = 2131165717;
            
            public const int pin = 2131165718;
            
            public const int pin_location = 2131165719;
            
            public const int placeholder = 2131165720;
            
            public const int platinum = 2131165721;
            
            public const int platinum_badge = 2131165722;
            
            public const int play_video = 2131165723;
            
            public const int play_video_icon = 2131165724;
            
            public const int preference_list_divider_material = 2131165725;
            
            public const int preferences = 2131165726;
            
            public const int Prev = 2131165727;
            
            public const int price = 2131165728;
            
            public const int pricing = 2131165729;
            
            public const int pricing_approved = 2131165730;
            
            public const int pricing_new = 2131165731;
            
            public const int profile = 2131165732;
            
            public const int profile_bigIcon = 2131165733;
            
            public const int profile_calendar = 2131165734;
            
            public const int profile_car = 2131165735;
            
            public const int profile_dalberex_logo = 2131165736;
            
            public const int profile_inbox = 2131165737;
            
            public const int profile_KMs = 2131165738;
            
            public const int Profile_linked_UBER = 2131165739;
            
            public const int profile_new = 2131165740;
            
            public const int profile_new_tick = 2131165741;
            
            public const int profile_picture = 2131165742;
            
            public const int profile_rejected = 2131165743;
            
            public const int profile_UBER_logo = 2131165744;
            
            public const int profile_verified = 2131165745;
            
            public const int promoCodeBackground = 2131165746;
            
            public const int promotion_banner_image = 2131165747;
            
            public const int promotion_banner_image2 = 2131165748;
            
            public const int push_icon = 2131165749;
            
            public const int pymt_calendar_light = 2131165750;
            
            public const int pymt_car_rental = 2131165751;
            
            public const int pymt_cleaning_penalty = 2131165752;
            
            public const int pymt_discount = 2131165753;
            
            public const int pymt_excess_mileage = 2131165754;
            
            public const int pymt_insurance = 2131165755;
            
            public const int pymt_insurance_light = 2131165756;
            
            public const int pymt_late_drop_off = 2131165757;
            
            public const int pymt_maintenance = 2131165758;
            
            public const int pymt_maintenance_light = 2131165759;
            
            public const int pymt_unfilled_fuel = 2131165760;
            
            public const int radio = 2131165761;
            
            public const int radio_button_off = 2131165762;
            
            public const int radio_button_off_white = 2131165763;
            
            public const int radio_button_on = 2131165764;
            
            public const int radio_button_on_white = 2131165765;
            
            public const int radio_red = 2131165766;
            
            public const int rear_photo_example = 2131165767;
            
            public const int recent_locations = 2131165768;
            
            public const int red_arrow_ltr = 2131165769;
            
            public const int red_calendar_icon = 2131165770;
            
            public const int red_checked_checkbox = 2131165771;
            
            public const int red_currentLocation_pin = 2131165772;
            
            public const int red_examples_icon = 2131165773;
            
            public const int red_i = 2131165774;
            
            public const int red_inbox = 2131165775;
            
            public const int red_location_icon = 2131165776;
            
            public const int red_payment_icon = 2131165777;
            
            public const int red_progress_bar = 2131165778;
            
            public const int red_selected_true = 2131165779;
            
            public const int red_unselected_checkbox = 2131165780;
            
            public const int red_warning_icon = 2131165781;
            
            public const int red_x_circle_close = 2131165782;
            
            public const int red_x_close = 2131165783;
            
            public const int redCalendar = 2131165784;
            
            public const int referralBackgroundImage = 2131165785;
            
            public const int referrals_code_banner_image = 2131165786;
            
            public const int reject = 2131165787;
            
            public const int reload_icon = 2131165788;
            
            public const int rent = 2131165789;
            
            public const int right_arrow = 2131165790;
            
            public const int right_White = 2131165791;
            
            public const int road = 2131165792;
            
            public const int road_red = 2131165793;
            
            public const int scan = 2131165794;
            
            public const int scan_grey = 2131165795;
            
            public const int schedule_available = 2131165796;
            
            public const int schedule_unavailable = 2131165797;
            
            public const int search = 2131165798;
            
            public const int search_white = 2131165799;
            
            public const int select_all_black_icon = 2131165800;
            
            public const int selected_card_payment = 2131165801;
            
            public const int selected_cash_payment = 2131165802;
            
            public const int selected_featured = 2131165803;
            
            public const int selected_green_icon = 2131165804;
            
            public const int selected_map_pin = 2131165805;
            
            public const int selected_most_viewed = 2131165806;
            
            public const int selected_nearby = 2131165807;
            
            public const int selected_radio_button = 2131165808;
            
            public const int selected_red_location = 2131165809;
            
            public const int selectedBrowsing = 2131165810;
            
            public const int selectedHighToLowPrices = 2131165811;
            
            public const int selectedInbox = 2131165812;
            
            public const int selectedLatest = 2131165813;
            
            public const int selectedLowToHighPrices = 2131165814;
            
            public const int selectedMore = 2131165815;
            
            public const int selectedPayment = 2131165816;
            
            public const int selectedtrips = 2131165817;
            
            public const int share = 2131165818;
            
            public const int share_yellow = 2131165819;
            
            public const int shoopingCart = 2131165820;
            
            public const int sidemenu_IXNEZO = 2131165821;
            
            public const int sidemenu_cotactUs = 2131165822;
            
            public const int sidemenu_editAccount = 2131165823;
            
            public const int sidemenu_faqs = 2131165824;
            
            public const int sidemenu_help = 2131165825;
            
            public const int sidemenu_howDalberexWorks = 2131165826;
            
            public const int sidemenu_insurance = 2131165827;
            
            public const int sidemenu_inviteFriends = 2131165828;
            
            public const int sidemenu_legalContracts = 2131165829;
            
            public const int sidemenu_logout = 2131165830;
            
            public const int sidemenu_myPayments = 2131165831;
            
            public const int sidemenu_paymentMethods = 2131165832;
            
            public const int sidemenu_signup = 2131165833;
            
            public const int sidemenu_termsAndConditions = 2131165834;
            
            public const int sidemenu_tripHistory = 2131165835;
            
            public const int sidmenu_stats = 2131165836;
            
            public const int silver = 2131165837;
            
            public const int silver_badge = 2131165838;
            
            public const int slider = 2131165839;
            
            public const int slider_primary = 2131165840;
            
            public const int smoking = 2131165841;
            
            public const int sort = 2131165842;
            
            public const int sort_black = 2131165843;
            
            public const int sort_popup_icon = 2131165844;
            
            public const int speaker = 2131165845;
            
            public const int splash = 2131165846;
            
            public const int sports_car_red = 2131165847;
            
            public const int sports_car_red_other = 2131165848;
            
            public const int standardInsurance = 2131165849;
            
            public const int star = 2131165850;
            
            public const int star_half = 2131165851;
            
            public const int star_off = 2131165852;
            
            public const int star_on = 2131165853;
            
            public const int star_yellow = 2131165854;
            
            public const int steering_wheel_2 = 2131165855;
            
            public const int steering_wheel_3 = 2131165856;
            
            public const int submitted = 2131165857;
            
            public const int switchAccount = 2131165858;
            
            public const int terms = 2131165859;
            
            public const int test_custom_background = 2131165860;
            
            public const int text_bubble = 2131165861;
            
            public const int time = 2131165862;
            
            public const int time_gray = 2131165863;
            
            public const int tooltip_frame_dark = 2131165864;
            
            public const int tooltip_frame_light = 2131165865;
            
            public const int transiomisson_icon = 2131165866;
            
            public const int translate = 2131165867;
            
            public const int transmission = 2131165868;
            
            public const int transmission_svg = 2131165869;
            
            public const int trips = 2131165870;
            
            public const int trips_history_icon = 2131165871;
            
            public const int trips_inbox = 2131165872;
            
            public const int un_checked_checkbox = 2131165873;
            
            public const int un_checked_checkbox_gray = 2131165874;
            
            public const int united_kingdom = 2131165875;
            
            public const int unselected_card_payment = 2131165876;
            
            public const int unselected_cash_payment = 2131165877;
            
            public const int unselected_featured = 2131165878;
            
            public const int unselected_green_icon = 2131165879;
            
            public const int unselected_map_pin = 2131165880;
            
            public const int unselected_most_viewed = 2131165881;
            
            public const int unselected_nearby = 2131165882;
            
            public const int unselected_radio_button = 2131165883;
            
            public const int unSelectedBrowsing = 2131165884;
            
            public const int unselectedHighToLowPrices = 2131165885;
            
            public const int unSelectedInbox = 2131165886;
            
            public const int unselectedLatest = 2131165887;
            
            public const int unselectedLowToHighPrices = 2131165888;
            
            public const int UnSelectedMore = 2131165889;
            
            public const int unSelectedPayment = 2131165890;
            
            public const int unSelectedtrips = 2131165891;
            
            public const int Up = 2131165892;
            
            public const int up_arrow_details = 2131165893;
            
            public const int upload_documents_icon = 2131165894;
            
            public const int ur_good_icon = 2131165895;
            
            public const int user_icon = 2131165896;
            
            public const int user_red = 2131165897;
            
            public const int userInsurance = 2131165898;
            
            public const int vehicleListDriverTripPending_hintOverlay = 2131165899;
            
            public const int vehicleListDriverTripPending_hintOverlay_ar = 2131165900;
            
            public const int verified = 2131165901;
            
            public const int verify = 2131165902;
            
            public const int visiblepassword = 2131165903;
            
            public const int watermark = 2131165904;
            
            public const int white_close_icon = 2131165905;
            
            public const int white_dalberex_logo = 2131165906;
            
            public const int white_pending = 2131165907;
            
            public const int white_reload = 2131165908;
            
            public const int worldwide = 2131165909;
            
            public const int wrong_icon = 2131165910;
        }
    }
}
#pragma warning restore 1591
