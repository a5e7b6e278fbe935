/*
 * Lists the page names reported for each screen view as shared string fields, so callers use the
 * same text. The values are snake_case names grouped by screen area: splash, profile selection and
 * creation, packs, and the parents' area.
 */
using UnityEngine;

public static class Constants
{
    public static string PAGE_VIEW_SPLASH_SCREEN = "splash_screen";
    public static string PAGE_VIEW_CHOOSE_PROFILE = "choose_profile";
    public static string PAGE_VIEW_CREATE_PROFILE = "create_profile";
    public static string PAGE_VIEW_CREATE_PROFILE_NAME = "create_profile_name";
    public static string PAGE_VIEW_CREATE_PROFILE_AVATAR = "create_profile_avatar";
    public static string PAGE_VIEW_CREATE_PROFILE_CONFIRM = "create_profile_confirm";
    public static string PAGE_VIEW_CREATE_PROFILE_TAKE_PHOTO = "create_profile_take_photo";
    public static string PAGE_VIEW_PACK_MENU = "pack_menu";
    public static string PAGE_VIEW_PACK_AREA = "pack_area";
    /// <summary>
    /// The parents_area_ names cover the shop, help, settings, referral store, PIN and shop detail
    /// screens.
    /// </summary>
    public static string PAGE_VIEW_PARENTS_AREA_SHOP = "parents_area_shop";
    public static string PAGE_VIEW_PARENTS_AREA_HELP = "parents_area_help";
    public static string PAGE_VIEW_PARENTS_AREA_SETTINGS = "parents_area_settings";
    public static string PAGE_VIEW_PARENTS_AREA_REFERRAL_STORE = "parents_area_referral_store";
    public static string PAGE_VIEW_PARENTS_AREA_PIN = "parents_area_pin";
    public static string PAGE_VIEW_PARENTS_AREA_SHOP_DETAIL = "parents_area_shop_detail";
}
