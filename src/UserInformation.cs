/*
 * Lazily created user profile and delivery address shared across the app, reached through
 * GetInstance. Reset drops the instance, so the next GetInstance builds a fresh, empty one and
 * anyone still holding the old reference keeps stale data.
 */
using UnityEngine;
using LitJson;

public class UserInformation  {
    //用户ID
    public string user_id = string.Empty;
    //昵称
    public string nick_name = string.Empty;
    //性别
    public string gender = string.Empty;
    //出生年
    public string birth_year = string.Empty;
    //出生月
    public string birth_month = string.Empty;
    //出生天
    public string birth_day = string.Empty;
    //头像地址
    public string avatar_url = string.Empty;
    /// <summary>
    /// The shared instance: null until the first GetInstance call and again after Reset.
    /// </summary>
    private static UserInformation user_info = null;

    //收件人姓名
    public string Name;
    //收件人地址--省
    public string Address_Province;
    //收件人地址--市
    public string Address_City;
    //收件人地址--区县
    public string Address_Region;
    //收件人地址--具体地址
    public string Address_Road;
    //收件人电话号码
    public string PhoneNum;
    
    public static UserInformation GetInstance() {
        if (user_info == null)
        {
            user_info = new UserInformation();
            return user_info;
        }
        return user_info;
    }

    public static void Reset () {
        user_info = null;
    }
}
