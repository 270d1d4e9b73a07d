/*
 * Worker hut building that saves no extra data, shows only the Info panel and owns one farmer
 * worker object. When an upgrade finishes it spawns the worker. WorkerRun sends the worker off,
 * and the worker calls ShowCloseDoor when it comes back home.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorkerHut : Building
{
    private int mBuildingId;
    public int BuildingId
    {
        get
        {
            return mBuildingId;
        }
        set
        {
            // Marks the hut dirty only when the id changes.
            if (mBuildingId != value) mIsChanged = true;
            mBuildingId = value;
        }
    }
    private Worker mWorker;

    public WorkerHut()
    {
    }

    public override void LoadBuildingInfo(CS_Town.FacilityInformation information)
    {
        return;
    }

    public override void ConstructBuildingInfo(CS_Town.FacilityInformation information)
    {
        return;
    }

    public override List<EUIPanelBuildFunction> GetShowPanels()
    {
        var list = new List<EUIPanelBuildFunction>();
        list.Add(EUIPanelBuildFunction.Info);
        switch (BuildingState)
        {
            case EBuildingState.Free:
            case EBuildingState.Work:
                break;
            case EBuildingState.Upgrade:
                break;
            case EBuildingState.Destroyed:
                break;
            default:
                break;
        }
        return list;
    }

    public override void FixedUpdate(float elapsed)
    {
        return;
    }

    public override void FinishUpGrade(bool isLevelUp)
    {
        base.FinishUpGrade(isLevelUp);

        ShowWorker();
    }

    public void ShowWorker()
    {
        // Creates the worker only once; later calls do nothing until CloseWorker clears it.
        if (mWorker == null)
        {
            var worker = GameApp.InstantiatePrefab("Monster/Farmer/Prefabs/Farmer");
            // Recolouring happens only if a renderer exists somewhere in the model.
            if (worker.GetComponentInChildren<Renderer>() != null)
            {
                Renderer[] rs = worker.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < rs.Length; i++)
                {
                    // Switches each skinned mesh's shared material to the Castle/ColorMix shader,
                    // then sets a black _Color on the renderer's own material instance.
                    rs[i].sharedMaterial.shader = Shader.Find("Castle/ColorMix");
                    rs[i].material.SetColor("_Color", new Color(0f / 255f, 0f / 255f, 0f / 255f));
                }
            }

            GameApp.GameWorld.SetNode(worker, EGameWorldNode.Monster);
            // The Worker component is initialised with this hut only after the worker is placed
            // under the monster node.
            mWorker = worker.AddComponent<Worker>();


            InitWorker();
        }
    }
    public void CloseWorker()
    {
        if (mWorker != null)
        {
            GameObject.Destroy(mWorker.gameObject);
            mWorker = null;
        }
    }

    private void InitWorker()
    {
        mWorker.InitWorker(this);
    }

    public void WorkerRun()
    {
        if (mWorker != null)
        {
            mWorker.StartRun();
            // The callback is set after StartRun and replaces any earlier one.
            mWorker.BackHome = ShowCloseDoor;
        }
    }

    public void ShowCloseDoor()
    {
        // Requires an Animation component on the hut. It plays Attack1 and sets it to play once.
        GameObject.GetComponent<Animation>().Play("Attack1");
        GameObject.GetComponent<Animation>().wrapMode = WrapMode.Once;
    }

    public void Happy()
    {
        if (mWorker != null)
        {
            mWorker.Happy();
        }
    }
}
