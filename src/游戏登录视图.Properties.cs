/*
 * Holds the login view model's bindable state. Every setter except the consent setter forwards to
 * SetProperty with the property's own name so bound UI refreshes. 同意隐私政策 ignores writes until
 * OnShowStart has set started, and it persists accepted values to PlayerPrefs. testMode is static
 * and shared, while started is per instance.
 */
using Peppermint.DataBinding;
using UnityEngine;

public partial class 游戏登录视图
{
    /// <summary>
    /// 账号 and 密码 are posted as username and password by 点击立即登录按钮.
    /// </summary>
    public string 账号
    {
        get
        {
            return this._账号;
        }
        set
        {
            base.SetProperty(ref this._账号, value, "账号");
        }
    }

    public string 密码
    {
        get
        {
            return this._密码;
        }
        set
        {
            base.SetProperty(ref this._密码, value, "密码");
        }
    }

    /// <summary>
    /// Shows the account login page. It is set by 点击账号登录按钮 or EnterGameAsync, and cleared by the
    /// return button or a successful login.
    /// </summary>
    public bool 显示账号登录页面
    {
        get
        {
            return this._显示账号登录页面;
        }
        set
        {
            base.SetProperty(ref this._显示账号登录页面, value, "显示账号登录页面");
        }
    }

    public bool 显示单纯手机登录页面
    {
        get
        {
            return this._显示单纯手机登录页面;
        }
        set
        {
            base.SetProperty(ref this._显示单纯手机登录页面, value, "显示单纯手机登录页面");
        }
    }

    /// <summary>
    /// All command properties below are assigned once in OnStart, each wrapping one click handler.
    /// </summary>
    public ICommand 开始游戏按钮
    {
        get
        {
            return this._开始游戏按钮;
        }
        set
        {
            base.SetProperty(ref this._开始游戏按钮, value, "开始游戏按钮");
        }
    }

    public ICommand 立即登录按钮
    {
        get
        {
            return this._立即登录按钮;
        }
        set
        {
            base.SetProperty(ref this._立即登录按钮, value, "立即登录按钮");
        }
    }

    public ICommand 返回首页按钮
    {
        get
        {
            return this._返回首页按钮;
        }
        set
        {
            base.SetProperty(ref this._返回首页按钮, value, "返回首页按钮");
        }
    }

    public ICommand 切换至手机号登录
    {
        get
        {
            return this._切换至手机号登录;
        }
        set
        {
            base.SetProperty(ref this._切换至手机号登录, value, "切换至手机号登录");
        }
    }

    public ICommand 切换至账号登录
    {
        get
        {
            return this._切换至账号登录;
        }
        set
        {
            base.SetProperty(ref this._切换至账号登录, value, "切换至账号登录");
        }
    }

    public ICommand 账号登录按钮
    {
        get
        {
            return this._账号登录按钮;
        }
        set
        {
            base.SetProperty(ref this._账号登录按钮, value, "账号登录按钮");
        }
    }

    public ICommand 切换服务器
    {
        get
        {
            return this._切换服务器;
        }
        set
        {
            base.SetProperty(ref this._切换服务器, value, "切换服务器");
        }
    }

    public ICommand 检查更新按钮
    {
        get
        {
            return this._检查更新按钮;
        }
        set
        {
            base.SetProperty(ref this._检查更新按钮, value, "检查更新按钮");
        }
    }

    public ICommand 退出登录按钮
    {
        get
        {
            return this._退出登录按钮;
        }
        set
        {
            base.SetProperty(ref this._退出登录按钮, value, "退出登录按钮");
        }
    }

    public ICommand 提示框测试按钮
    {
        get
        {
            return this._提示框测试按钮;
        }
        set
        {
            base.SetProperty(ref this._提示框测试按钮, value, "提示框测试按钮");
        }
    }

    public ICommand 确认框测试按钮
    {
        get
        {
            return this._确认框测试按钮;
        }
        set
        {
            base.SetProperty(ref this._确认框测试按钮, value, "确认框测试按钮");
        }
    }

    public ICommand 冒泡消息测试按钮
    {
        get
        {
            return this._冒泡消息测试按钮;
        }
        set
        {
            base.SetProperty(ref this._冒泡消息测试按钮, value, "冒泡消息测试按钮");
        }
    }

    public ICommand 发送验证码按钮
    {
        get
        {
            return this._发送验证码按钮;
        }
        set
        {
            base.SetProperty(ref this._发送验证码按钮, value, "发送验证码按钮");
        }
    }

    public ICommand 确认验证码按钮
    {
        get
        {
            return this._确认验证码按钮;
        }
        set
        {
            base.SetProperty(ref this._确认验证码按钮, value, "确认验证码按钮");
        }
    }

    /// <summary>
    /// Mirrors the "UserId" entry in PlayerPrefs, reloaded by 刷新登录信息. It is 0 or less when nobody
    /// is logged in.
    /// </summary>
    public int UserId
    {
        get
        {
            return this._userId;
        }
        set
        {
            base.SetProperty(ref this._userId, value, "UserId");
        }
    }

    /// <summary>
    /// OnStart first sets this to the app version code. SyncVersion then appends the asset version
    /// text.
    /// </summary>
    public string Version
    {
        get
        {
            return this._version;
        }
        set
        {
            base.SetProperty(ref this._version, value, "Version");
        }
    }

    /// <summary>
    /// Comes from PlayerPrefs after login, and is replaced with "未登录" when UserId is 0 or less.
    /// </summary>
    public string Nickname
    {
        get
        {
            return this._nickname;
        }
        set
        {
            base.SetProperty(ref this._nickname, value, "Nickname");
        }
    }

    /// <summary>
    /// Defaults to true in OnStart and is flipped only by the two login-mode switch commands.
    /// </summary>
    public bool 通过手机号登录
    {
        get
        {
            return this._通过手机号登录;
        }
        set
        {
            base.SetProperty(ref this._通过手机号登录, value, "通过手机号登录");
        }
    }

    public bool IsLogin
    {
        get
        {
            return this._isLogin;
        }
        set
        {
            base.SetProperty(ref this._isLogin, value, "IsLogin");
        }
    }

    /// <summary>
    /// Cleared at the start of each start-game tap and on show, then set while the connection is
    /// being made.
    /// </summary>
    public string 网络状态
    {
        get
        {
            return this._网络状态;
        }
        set
        {
            base.SetProperty(ref this._网络状态, value, "网络状态");
        }
    }

    /// <summary>
    /// 手机号码 and 验证码 are sent as mobile and code in the SMS send and verify requests.
    /// </summary>
    public string 手机号码
    {
        get
        {
            return this._手机号码;
        }
        set
        {
            base.SetProperty(ref this._手机号码, value, "手机号码");
        }
    }

    public string 验证码
    {
        get
        {
            return this._验证码;
        }
        set
        {
            base.SetProperty(ref this._验证码, value, "验证码");
        }
    }

    /// <summary>
    /// Holds either "获取验证码" or the countdown text written by CountDown each second.
    /// </summary>
    public string 验证码按钮文字
    {
        get
        {
            return this._验证码按钮文字;
        }
        set
        {
            base.SetProperty(ref this._验证码按钮文字, value, "验证码按钮文字");
        }
    }

    public bool 同意隐私政策
    {
        get
        {
            return this._同意隐私政策;
        }
        set
        {
            // A write before OnShowStart has run is dropped: it is neither stored nor saved.
            if (!this.started)
            {
                return;
            }
            // The value is saved even when unchanged, and it is saved before the change
            // notification fires.
            PlayerPrefs.SetInt("同意隐私政策", value ? 1 : 0);
            base.SetProperty(ref this._同意隐私政策, value, "同意隐私政策");
        }
    }

    private string _账号;

    private string _密码;

    private bool _显示账号登录页面;

    private bool _显示单纯手机登录页面;

    private ICommand _开始游戏按钮;

    private ICommand _立即登录按钮;

    private ICommand _返回首页按钮;

    private ICommand _切换至手机号登录;

    private ICommand _切换至账号登录;

    private ICommand _账号登录按钮;

    private ICommand _切换服务器;

    private ICommand _检查更新按钮;

    private ICommand _退出登录按钮;

    private ICommand _提示框测试按钮;

    private ICommand _确认框测试按钮;

    private ICommand _冒泡消息测试按钮;

    private ICommand _发送验证码按钮;

    private ICommand _确认验证码按钮;

    private int _userId;

    private string _version;

    private string _nickname;

    private bool _通过手机号登录;

    private bool _isLogin;

    private string _网络状态;

    private string _手机号码;

    private string _验证码;

    private string _验证码按钮文字;

    private bool _同意隐私政策;

    /// <summary>
    /// Static, so the chosen server mode is shared by all instances. It is not saved, so it lasts
    /// only for the life of the process.
    /// </summary>
    private static bool testMode;

    /// <summary>
    /// Set to true only in OnShowStart and never reset here. It gates the consent setter.
    /// </summary>
    private bool started;
}
