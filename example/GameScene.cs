/*
 * Builds the game scene's objects in code. It sets the API host, starts loading the scene "Level2"
 * and creates the manager objects. Then it makes one object per direct subclass of
 * BaseViewModel<>, each with a UIView whose id comes from ViewIds or defaults to ("页面", type
 * name). After that come the extra component objects, and finally the login view is shown. Every
 * object goes through Make, so each component's settings are in place before Unity wakes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's Unity scene holds: the managers with their settings, one object
/// per view model with the UIView its code looks up, and the button components.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Handed to GameManager as ProdServerApi.
    /// </summary>
    public const string ProfileRoute = "user/info";

    /// <summary>View models whose code looks their UIView up by another id than 页面/class name.</summary>
    static readonly Dictionary<string, (string, string)> ViewIds = new Dictionary<string, (string, string)>
    {
        // Keyed by view model type name; the value is the UIView id as (Category, Name).
        ["提示框视图"] = ("功能页面", "提示框"),
        ["小提示视图"] = ("功能页面", "小提示"),
        ["确认框视图"] = ("功能页面", "确认框"),
        ["冒泡消息视图"] = ("功能页面", "冒泡消息"),
        ["网络重连视图"] = ("功能页面", "网络重连"),
        ["首页视图"] = ("主页面", "首页"),
        ["种族详情视图"] = ("详情页", "种族详情"),
        ["技能详情视图"] = ("详情页", "技能详情"),
        ["神魂详情视图"] = ("详情页", "神魂详情"),
        ["法宝详情视图"] = ("详情页", "法宝详情"),
        ["装备详情视图"] = ("详情页", "装备详情"),
        ["道具详情视图"] = ("详情页", "道具详情"),
        ["商店详情视图"] = ("详情页", "商店详情"),
        ["阵法详情视图"] = ("详情页", "阵法详情"),
    };

    /// <summary>
    /// An object whose components get their settings before they wake, as a loaded scene's do.
    /// </summary>
    static GameObject Make(string name, Transform parent, Action<GameObject> setUp)
    {
        var go = new GameObject(name);
        // Components added to an inactive GameObject do not get Awake until it is activated. The
        // object therefore stays off until setUp has filled in their fields.
        go.SetActive(false);
        go.transform.SetParent(parent);
        setUp(go);
        go.SetActive(true);
        return go;
    }

    static Color Html(string hex)
    {
        ColorUtility.TryParseHtmlString(hex, out var color);
        return color;
    }

    /// <summary>api: the web API's address; game: the test game server's "host:port".</summary>
    public static void Build(string api, string game)
    {
        JavaManager.ApiHost = api;
        SceneManager.LoadSceneAsync("Level2");
        Make("GameManager", null, go =>
        {
            var m = go.AddComponent<GameManager>();
            m.TestServerUrl = game;
            m.ProdServerApi = ProfileRoute;
            m.AdSlotId = "stand-in-ad-slot";
            (m.白色颜色, m.绿色颜色, m.蓝色颜色, m.红色颜色, m.金色颜色) =
                (Html("#FFFFFF"), Html("#00FF06"), Html("#00FFFC"), Html("#FF0000"), Html("#D18500"));
        });
        Make("NetworkFactory", null, go => go.AddComponent<NetworkFactory>());
        Make("JavaManager", null, go => go.AddComponent<JavaManager>());

        // Only types whose direct base type is BaseViewModel<> are matched, so a subclass of a
        // view model does not get its own object.
        var viewModels = typeof(GameManager).Assembly.GetTypes()
            .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(BaseViewModel<>));
        // Ordinal ordering by name makes the creation order, and so the wake order, the same on
        // every run.
        foreach (var type in viewModels.OrderBy(t => t.Name, StringComparer.Ordinal))
        {
            Make(type.Name, null, go =>
            {
                go.AddComponent(type);
                var id = ViewIds.TryGetValue(type.Name, out var known) ? known : ("页面", type.Name);
                go.AddComponent<UIView>().Id = new UIViewId { Category = id.Item1, Name = id.Item2 };
            });
        }
        foreach (var battleView in new[] { "战斗视图", "战报详情视图" })
        {
            // Nests a scroll view under each battle view object. It relies on those objects being
            // created by the view model loop above, since Find returns null otherwise.
            Make("MessageScrollView", GameObject.Find(battleView).transform, go =>
            {
                var getter = go.AddComponent<ComponentGetter>();
                getter.path = "MessageScrollView";
                getter.target = go.AddComponent<ScrollRect>();
            });
        }

        // The InputField sits on the same object and is handed to the component as its input.
        Make("礼包码兑换", null, go => go.AddComponent<礼包码兑换>()._Input = go.AddComponent<InputField>());
        Make("发送信号", null, go =>
        {
            var s = go.AddComponent<发送信号>();
            s.信号分类 = "功能";
            s.信号名字 = "退出游戏";
        });
        Make("SubOperationSender", null, go => go.AddComponent<SubOperationSender>().Code = "游戏登录");
        Make("OpenTapTapApp", null, go =>
        {
            var open = go.AddComponent<OpenTapTapApp>();
            open.AppId = "stand-in-app";
            open.AppUrl = "https://www.taptap.example/app/stand-in-app";
        });
        Make("红点控制器", null, go =>
        {
            // This child is made directly, not through Make, and is only passed in as RedItem.
            var red = new GameObject("新功能红点");
            red.transform.SetParent(go.transform);
            go.AddComponent<红点控制器>().RedItem = red;
        });
        Make("读取配置", null, go =>
        {
            var read = go.AddComponent<读取配置>();
            read.Id = 1;
            // The Url ends with the id query key, and Id is set to 1.
            read.Url = api + "/api/config/read?id=";
        });
        Make("GraphNodeLoader", null, go =>
        {
            var loader = go.AddComponent<GraphNodeLoader>();
            loader.分类 = "帮助中心";
            loader.名字 = "首页";
        });

        // The new objects get a frame before the first Show. BaseViewModel hooks ShowStarted to
        // OnShowStart only in Start.
        PlayerLoop.Frame();
        GameObject.Find("游戏登录视图").GetComponent<UIView>().Show();
    }
}
