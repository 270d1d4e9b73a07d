/*
 * Holds the buffs built for each passive skill template in one lazily created shared instance,
 * with attack and defence kept in separate maps. Each Init method turns a template's effect ids
 * into TarBuff objects and stores that list under the template.
 */
using System.Collections.Generic;

public class PassiveSkill
{
    public Dictionary<PassiveSkillTemplate, List<TarBuff>> AttactPassiveSkillTarBuffDic = new Dictionary<PassiveSkillTemplate, List<TarBuff>>();
    public Dictionary<PassiveSkillTemplate, List<TarBuff>> DefencePassiveSkillTarBuffDic = new Dictionary<PassiveSkillTemplate, List<TarBuff>>();
    static PassiveSkill instance = null;
    public PassiveSkill() { }
    public static PassiveSkill GetInstance()
    {
        if (instance == null)
        {
            instance = new PassiveSkill();
        }
        return instance;
    }
    public void InitAttackPassiveSkills(PassiveSkillTemplate pst, float BuffExtraAdd = 1)
    {
        List<TarBuff> tarBuff = new List<TarBuff>();
        // Only the first two Effects entries are read, so Effects needs at least two. An id of 0
        // means no effect, so the list may end up empty.
        for (int i = 0; i < 2; i++)
        {
            if (pst.Effects[i] != 0)
            {
                BuffTemplate btTemplate = BuffTemplate.GetTemplate(pst.Effects[i]);
                TarBuff tBuff = new TarBuff(btTemplate, BuffExtraAdd);
                tarBuff.Add(tBuff);
            }
        }
        // A template that is already registered keeps its first list. The newly built buffs are
        // discarded, so a different BuffExtraAdd has no effect.
        if (!AttactPassiveSkillTarBuffDic.ContainsKey(pst))
        {
            AttactPassiveSkillTarBuffDic.Add(pst, tarBuff);
        }
    }
    public void InitDefencePassiveSkills(PassiveSkillTemplate pst, float BuffExtraAdd = 1)
    {
        List<TarBuff> tarBuff = new List<TarBuff>();
        for (int i = 0; i < 2; i++)
        {
            if (pst.Effects[i] != 0)
            {
                BuffTemplate btTemplate = BuffTemplate.GetTemplate(pst.Effects[i]);
                TarBuff tBuff = new TarBuff(btTemplate, BuffExtraAdd);
                tarBuff.Add(tBuff);
            }
        }
        // As with attack, the first registration of a template wins.
        if (!DefencePassiveSkillTarBuffDic.ContainsKey(pst))
        {
            DefencePassiveSkillTarBuffDic.Add(pst, tarBuff);
        }
    }

}
