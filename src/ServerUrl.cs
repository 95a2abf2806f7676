/*
 * Static table of server endpoints: one base_url plus relative JSP paths that callers join to it
 * by plain string concatenation. ShotScreen_Controller, for example, builds its upload URL this
 * way. The fields are mutable statics, so any code can repoint an endpoint at run time.
 */
using UnityEngine;

public class ServerUrl {

    /// <summary>
    /// Ends with a slash and the relative paths below start without one, so base_url + path forms a
    /// valid URL; changing either side must keep exactly one slash at the join.
    /// </summary>
    public static string base_url = "http://203.0.113.10:80/app/jsp/";
    public static string check_user_name = "userinfo/isUserName.jsp";
    public static string register_commit = "userinfo/userRegister.jsp";
    public static string login_commit = "userinfo/userLogin.jsp";
    public static string qq_login_commit = "userinfo/qqLogin.jsp";
    public static string sina_login_commit = "userinfo/weiboLogin.jsp";
    public static string periodical_read = "book/qikan.jsp";
    public static string picbook_read = "book/huiben.jsp";
    public static string cartoon_read = "book/manhua.jsp";
    public static string sound_periodical = "book/yshb.jsp";
    public static string weekend = "zmqn/zmqn.jsp";
    public static string trailedition_url = "AR/3Dimage.jsp";
    public static string find = "find/book_find.jsp";
    public static string my_collect = "book/collect_huiben.jsp";
    public static string my_message = "zmqn/book_find.jsp";
    public static string my_activity = "zmqn/wdhd.jsp";
    /// <summary>
    /// Each entry is only a path segment; the full request URL is base_url followed by it.
    /// </summary>
    public static string check_update = "app/update_version.jsp";
    public static string perfect_user_info = "userinfo/addUserInfo.jsp";
    public static string upload_icon_url = "userinfo/addHeadImg.jsp";
    public static string upload_click_info = "zmqn/tongji.jsp";//点击次数统计
    public static string get_arbook_details_url = "AR/ARBook.jsp";//查找点读的网址
    public static string confirm_order_url = "AR/AROrder.jsp";//产生订单地址
    public static string request_province_url = "AR/province.jsp";//请求省份地址信息
    public static string request_city_url = "AR/city.jsp";//请求地市地址信息
    public static string request_country_url = "AR/region.jsp";//请求区县地址信息
    public static string check_coloring_book_url = "zmqn/tuseshu.jsp";//检查更新涂色数版本
    public static string check_3ddinosaur_url = "zmqn/konglong_update01.jsp";//检查更新3D恐龙版本
    public static string check_3danimal_url = "zmqn/dongwu/dongwu.jsp";//检查更新3D动物版本
    public static string check_3dvehicle_url = string.Empty;//检查车辆版本
}
