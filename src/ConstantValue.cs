/*
 * Holds global settings as static fields: feature flags, the photo and video folders under the
 * app's persistent data path, a test and an online server base, and endpoint paths. MarkerUI joins
 * the base chosen by Online_Offline with each path.
 */
using System;
using UnityEngine;

public class ConstantValue
{
	/// <summary>
	/// 测试是否有线
	/// </summary>
	public static bool Online_Offline = false;

	/// <summary>
	/// 测试unity日记
	/// </summary>
	public static string DebugText = "UnityDebug：";
	/// <summary>
	///是否是AR场景
	/// </summary>
	public static bool Platform = false;
	/// <summary>
	/// 启动模拟器加载标记方法
	/// </summary>
	public static bool simulate = false;
	/// <summary>
	/// 图片保存地址
	/// </summary>
	public static string photoPath = Application.persistentDataPath + "/PELRATEC_Images/";

	/// <summary>
	/// 视频文件路径
	/// </summary>
	public static string videoPath = Application.persistentDataPath + "/PELRATEC_Videos/";


	/// <summary>
	/// 测试域名
	/// </summary>
	public static string ServerAddress_Test = "http://test-server.example:8081";

	// 微信后台服务器 
	public static string ServerAddress_Online = "https://marker-server.example";
    
    /// <summary>
	/// 接口地址
	/// </summary>
	private static string markerList = "/marker/now/space/list"; //AR场景和截门接口调用
	private static string markerDigg = "/marker/digg"; //点赞
	private static string markerCancel = "/marker/digg/cancel"; //取消点赞
	private static string markerGuide = "/marker/space/guidance/list"; //AR场景接口调用
	private static string getVersios = "/arcore/version";  //获取版本
	
	
	/// <summary>
	/// ARScene的一些接口（根据是否在线返回不同地址）
	/// </summary>
	public static (string, string, string, string,string) MarkerUI
	{
		get
        {
            String service = "";
            // The flag is read on every access, so changing Online_Offline at run time changes
            // later results, and each read also logs the chosen base.
            if (ConstantValue.Online_Offline)
            {
                service = ConstantValue.ServerAddress_Online;
                MainScriptsObj.DebugMassage(service +"线上环境");
            }
            else
            { 
                service = ConstantValue.ServerAddress_Test;
                MainScriptsObj.DebugMassage(service + "测试环境");
            }
            // The items are unnamed, so callers reach them as Item1 to Item5 in this order: list,
            // like, cancel like, guidance list, version.
            return (service + markerList, service + markerDigg, service + markerCancel, service + markerGuide,service+getVersios);
        }
	}
}
