/*
 * Runs a hero skill that erupts fire across a row of rooms in the direction the hero faces. The
 * cooldown is the template CDTime shortened by a buff fraction. Update maps the remaining cooldown
 * onto an energy value from 0 to 1. CreatAttack halts movement and AI and starts Init. Init
 * shields the hero during the wind-up, shakes the camera, then walks the rooms from GetRoomList.
 * In each room it spawns a Hellfire effect and, half a second later, damages the units there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroAttackPowerGeyser : HeroAttack
{

    void Start()
    {
        CdTimeByBuff = BufferManager.GetInstance().GetHeroCdTime(this.GetComponent<Monster>());
        // With CDTime 10 and a buff of 0.2 the cooldown is 8 s. Two seconds in, SkillCDTime is 6
        // and Update sets energy to 1 - 6/8 = 0.25.
        SkillCDTime = mTemplate.CDTime * (1 - CdTimeByBuff);
    }

    void Update()
    {
        if (this.GetComponent<AttackTarget>().Energy < 1 && this.GetComponent<AttackTarget>().Energy >= 0)
        {
            SkillCDTime -= Time.deltaTime;
            this.GetComponent<AttackTarget>().SetHeroEnergy(1 - SkillCDTime / (mTemplate.CDTime * (1 - CdTimeByBuff)));
        }
        if (this.GetComponent<AttackTarget>().Energy >= 1)
        {
            SkillCDTime = mTemplate.CDTime * (1 - CdTimeByBuff);
            this.GetComponent<AttackTarget>().SetHeroEnergy(1);
        }
    }

    public void CreatAttack()
    {
        if (this.GetComponent<MovementAgent>().IsMoving)
        {
            this.GetComponent<MovementAgent>().enabled = false;
        }
        this.GetComponent<AIAgent>().enabled = false;
        if (this.animation.isPlaying)
        {
            this.animation.Stop();
        }
        this.animation.Play("Skill1");
        this.animation.wrapMode = WrapMode.Once;
        StartCoroutine(Init());
    }
    
    public IEnumerator Init()
    {
        // The hero stays protected for the 1.7 s wind-up and is unprotected again before any
        // damage is dealt.
        GetComponent<BattleUnit>().isProtected = true;
        yield return new WaitForSeconds(1.7f);
        if (ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>() == null)
        {
            ShakeInfo.shakeInfo.CameraObj.AddComponent<XShake>();
        }
        XShake mShake = ShakeInfo.shakeInfo.CameraObj.GetComponent<XShake>();
        mShake.TimeLength = ShakeInfo.GetShakeLevelInfo(4).TimeLength;
        mShake.ShakeRange = ShakeInfo.GetShakeLevelInfo(4).ShakeRange;
        mShake.Frequency = ShakeInfo.GetShakeLevelInfo(4).Frequency;
        mShake.Damping = ShakeInfo.GetShakeLevelInfo(4).Damping;
        // The facing is read once after the wind-up, so turning later does not change which rooms
        // are hit.
        MovementAgent.Orientation direction = this.GetComponent<MovementAgent>().orientation;
        if (this.GetComponent<AttackTarget>().Health > 0)
        {
            this.GetComponent<MovementAgent>().enabled = true;
            this.GetComponent<AIAgent>().enabled = true;
        }
        GetComponent<BattleUnit>().isProtected = false;

        Room r = GameApp.GameWorld.CurrentTown.GetRoomByWorldPosition(this.transform.position);
        List<Room> roomList = GetRoomList(r, direction);

        Vector3 pos;
        // Effects are laid out from the first listed room, which is the neighbour nearest the
        // hero. With no rooms the loop runs zero times, so nothing spawns and even the hero's own
        // room takes no damage.
        if (roomList.Count >= 1)
        {
            pos = roomList[0].Position;
        }
        else
        {
            pos = this.gameObject.transform.localPosition;
        }

        for (int i = 0; i < roomList.Count; i++)
        {
            CreatHeroSkill(i, direction, pos);
            yield return new WaitForSeconds(0.5f);
            // The hero's own room is damaged only once, together with the first neighbouring room.
            if (i == 0)
            {
                DamgeOnTarget(SelectPowerGeyserTargets(r));
            }
            DamgeOnTarget(SelectPowerGeyserTargets(roomList[i]));
        }
        // AI is re-enabled again at the end if the hero is still alive.
        if (this.GetComponent<AttackTarget>().Health > 0)
        {
            this.GetComponent<AIAgent>().enabled = true;
        }
    }

    public void CreatHeroSkill(int r, MovementAgent.Orientation orgientation,Vector3 pos)
    {
        GameObject obj = GameApp.InstantiatePrefab("Effect/Prefabs", "Hellfire");
        obj.transform.position = pos;
        // Effect r is shifted 10 units per step in world x from pos. Facing right with pos.x 100,
        // r = 2 lands at 125. Both branches set z to 10980 - 11330 = -350.
        if (orgientation == MovementAgent.Orientation.Left)
        {
            obj.transform.position=new Vector3(obj.transform.position.x - r * 10, obj.transform.position.y, 10980.0f - 11330);             
        }
        else
        {
            obj.transform.position = new Vector3(obj.transform.position.x + r * 10 + 5, obj.transform.position.y, 10980.0f - 11330);                
        }        
    }

    /// <summary>
    /// Collects up to RoomRange rooms in the same row, nearest first, going left or right. Rooms
    /// past the grid edge are skipped. For example, from column 1 facing left with RoomRange 3,
    /// only column 0 is returned.
    /// </summary>
    public List<Room> GetRoomList(Room r, MovementAgent.Orientation direction)
    {
        List<Room> tempList = new List<Room>();
        if (direction == MovementAgent.Orientation.Left)
        {
            for (int i = 1; i <= mTemplate.RoomRange; i++)
            {
                if (r.Columns - i >= 0)
                {
                    tempList.Add(GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows, r.Columns - i));
                }
            }
        }
        else
        {
            for (int i = 1; i <= mTemplate.RoomRange; i++)
            {
                if (r.Columns + i <= (GameApp.GameWorld.CurrentTown.ColumnsNumber - 1))
                {
                    tempList.Add(GameApp.GameWorld.CurrentTown.GetRoomByLocation(r.Rows, r.Columns + i));
                }
            }
        }
        return tempList;
    }

}
