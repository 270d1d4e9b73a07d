/*
 * Turns attack ids into battle attack objects for the attached unit and keeps a static list of
 * live casters. CastDefaultAttack and CastSkillAttack only choose the id. CastAttack looks up the
 * template and hands the caster, target and attribute table to the battle system.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackCaster : MonoBehaviour
{
    /// <summary>
    /// Awake adds each instance and OnDestroy removes it, so the list holds only casters that have
    /// not been destroyed.
    /// </summary>
    public static List<AttackCaster> Instances = new List<AttackCaster>();

    public float			PhysicalDamage;
    public float			MagicalDamage;
    public int				DefaultAttackId = 1;
    public int				SkillAttackId = 1;
	public int              AliveAttack = 0;

    private AttackTarget	mAttackTarget;

    public AttackTarget HostAttackTarget
    {
        get
        {
            // The component is looked up once and cached; if the lookup returns null, it is tried
            // again on the next access.
            if (mAttackTarget == null)
            {
                mAttackTarget = GetComponent<AttackTarget>();
            }
            
            return mAttackTarget;
        }
    }

    public void CastDefaultAttack(AttackTarget target, XTable attribute)
    {
        CastAttack(target, DefaultAttackId, attribute);
    }

    public void CastSkillAttack(AttackTarget target, XTable attribute)
    {
        CastAttack(target, SkillAttackId, attribute);
    }

    public void CastAttack(AttackTarget target, int attackId, XTable attribute)
    {
        AttackTemplate at = AttackTemplate.GetTemplate(attackId);
        // An id with no template casts nothing and reports no error.
        if (at == null)
            return;

        GameApp.BattleSystem.CreateAttackObject(this, target, at, attribute);
    }

    void Awake()
    {
        Instances.Add(this);
    }

    void OnDestroy()
    {
        Instances.Remove(this);
    }
}
