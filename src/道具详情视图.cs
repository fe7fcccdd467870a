/*
 * Shows the details of one entry when the server answers the request that 道具视图 sends with 洪荒_道具详情.
 * 收到道具详情 handles SubEventCode.洪荒_道具详情 while the component is enabled. It reads name, description,
 * count, quality and attribute rows straight from the event's top-level parameters, stores the
 * entry's Id and then shows the view. 使用按钮 sends 洪荒_升级道具 with that stored Id and hides the view,
 * while 关闭按钮 only hides it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// 道具详情视图
/// </summary>
public class 道具详情视图:BaseViewModel<道具详情视图>
{
    /// <summary>
    /// Found once in OnStart and used by every handler to show or hide the page.
    /// </summary>
    private UIView _view;

    protected override void OnStart()
    {
        // Looks up the page by category "详情页" and name "道具详情"; a miss is only logged.
        _view = UIView.database.FirstOrDefault((UIView p) => p.Id.Category == "详情页" && p.Id.Name == "道具详情");
        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", this.GetType().Name);
        }
        
        使用按钮 = new DelegateCommand(On使用按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    /// <summary>
    /// Sends before hiding, using the Id from the most recent details event.
    /// </summary>
    private void On使用按钮()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_升级道具,Id);
        _view.Hide();
    }

    /// <summary>
    /// Written only by 收到道具详情 from parameter key 0, so it always matches the details currently
    /// bound.
    /// </summary>
    public  ObjectId Id;
    private Color _颜色;
    private string _描述;
    private string _名字;
    private int _等级;
    private int _拥有数量;
    /// <summary>
    /// Rebuilt in full on every event.
    /// </summary>
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表 { get; } = new ObservableList<人物界面视图.GainItemViewModel>();


    /// <summary>
    /// 颜色
    /// </summary>
    /// <returns></returns>
    public Color 颜色
    {
        get { return _颜色; }
        set { SetProperty(ref _颜色, value); }
    }
    
    /// <summary>
    /// 描述
    /// </summary>
    /// <returns></returns>
    public string 描述
    {
        get { return _描述; }
        set { SetProperty(ref _描述, value); }
    }
    
    /// <summary>
    /// 名字
    /// </summary>
    /// <returns></returns>
    public string 名字
    {
        get { return _名字; }
        set { SetProperty(ref _名字, value); }
    }
    
    /// <summary>
    /// 等级
    /// </summary>
    /// <returns></returns>
    public int 等级
    {
        get { return _等级; }
        set { SetProperty(ref _等级, value); }
    }
    
    /// <summary>
    /// 拥有数量
    /// </summary>
    /// <returns></returns>
    public int 拥有数量
    {
        get { return _拥有数量; }
        set { SetProperty(ref _拥有数量, value); }
    }
    
    private ICommand _使用按钮;

    /// <summary>
    /// 使用按钮
    /// </summary>
    /// <returns></returns>
    public ICommand 使用按钮
    {
        get { return _使用按钮; }
        set { SetProperty(ref _使用按钮, value); }
    }

    #region 处理服务器逻辑

    /// <summary>
    /// Registering here and removing in OnDisable keeps the handler attached only while the
    /// component is enabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_道具详情, 收到道具详情);
    }
    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_道具详情, 收到道具详情);
    }
    
    private void On关闭按钮()
    {
        _view.Hide();
    }
    
    /// <summary>
    /// Unlike the equipment view, these values sit directly in response.Parameters rather than in a
    /// nested dictionary.
    /// </summary>
    private void 收到道具详情(EventData response)
    {
        response.Parameters.TryReadDic(3, out string 名称_);
        response.Parameters.TryReadDic(10, out string 描述_);
        response.Parameters.TryReadDic(5, out int 拥有数量_);
        response.Parameters.TryReadDic(7, out QualityTypeCode 品质_);
        response.Parameters.TryReadDic(0, out ObjectId 道具ID);
        Id = 道具ID;
        名字 = 名称_;
        描述 = 描述_;
        拥有数量 = 拥有数量_;
        // Quality becomes a color through GameUtils.ToQualityColor.
        颜色 = GameUtils.ToQualityColor(品质_);
        // Cleared unconditionally, so an event without key 9 leaves the attribute list empty.
        属性列表.Clear();
        if (response.Parameters.TryReadDic(9, out IList 其它属性列表))
        {
            // Each row must be a Dictionary<byte, object>, with the name at key 1 and the value at
            // key 2.
            foreach (Dictionary<byte, object> row in 其它属性列表)
            {
                row.TryReadDic(1, out string 其它属性名称);
                row.TryReadDic(2, out string 其它属性数值);
                属性列表.Add(new 人物界面视图.GainItemViewModel()
                {
                    Name = 其它属性名称,
                    GainValue =其它属性数值
                });
            }
        }
        // Shown only after every property and row is updated.
        _view.Show();
    }
    #endregion


}
