/*
 * Starts the ResLoader on this GameObject and waits for it to report full progress. It then loads
 * thirteen configuration data sheets into the template singletons and calls test every frame. Init
 * starts the asynchronous load from Start, and Update polls for completion.
 */
using UnityEngine;

/// <summary>
/// 用于测试 NPC 增删改查
/// </summary>
public class TestNpc : MonoBehaviour
{
    /// <summary>
    /// Res 加载远端资源
    /// </summary>
    private ResLoader mResLoader;
    /// <summary>
    /// 资源是否加载完毕
    /// </summary>
    private bool mIsLoadFinish;


    void Start()
    {
        Init();
    }

    void Update()
    {
        // Progress must equal exactly 1. The sheets are fetched through GameApp.ResLoader, while
        // only the completion signal comes from the local mResLoader. While Progress stays at 1,
        // this block runs again on every later frame.
        if (mResLoader.Progress == 1)
        {
            UserTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/UserTemplate.datasheet"));
            SkillTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/SkillTemplate.datasheet"));
            BuildTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/BuildTemplate.datasheet"));
            BulletTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/BulletTemplate.datasheet"));
            FacilityTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/FacilityTemplate.datasheet"));
            MonsterTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/MonsterTemplate.datasheet"));
            CastleTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/CastleTemplate.datasheet"));
            InvokeFunctionTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/InvokeFunctionTemplate.datasheet"));
            AttackStylesTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/AttackStylesTemplate.datasheet"));
            ShopTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/ShopTemplate.datasheet"));
            AttackTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/AttackTemplate.datasheet"));
            MagicTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/MagicTemplate.datasheet"));
            TechnologyTemplate.msInstance.LoadDataSheet(GameApp.ResLoader.GetLuaFile("GameConfig/TechnologyTemplate.datasheet"));
            mIsLoadFinish = true;
        }
        
        // The flag is never reset, so test runs every frame once loading has completed.
        if (mIsLoadFinish)
        {
            test();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Init()
    {
        // The ResLoader must be attached to this same GameObject, because it is looked up here
        // rather than assigned in the inspector.
        mResLoader = this.gameObject.GetComponent<ResLoader>();
        mResLoader.LoadAsyc();

    }



    void test()
    {
    }
}
