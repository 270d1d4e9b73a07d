using System.Collections.Generic;

/// <summary>
/// The buffs that change a moving unit for a while, such as the slow of a tar trap. Each is a
/// TarBuff; a speed buff changes the speed of HostAgent by its value times the agent's base speed
/// until its time runs out.
/// </summary>
public class AttributeModiferMgr
{
    public MovementAgent HostAgent;

    private List<TarBuff> mModifers = new List<TarBuff>();

    /// <summary>
    /// Added to the base speed: -0.3 on a base speed of 10 gives -3. Spent buffs are dropped here.
    /// </summary>
    public float SpeedAlter
    {
        get
        {
            mModifers.RemoveAll(modifer => modifer.IsOver);
            float alter = 0f;
            foreach (TarBuff modifer in mModifers)
            {
                if (modifer.BuffType == EBufferType.Speed)
                {
                    alter += HostAgent.BaseSpeed * modifer.Value;
                }
            }
            return alter;
        }
    }

    /// <summary>
    /// A buff is refused while a buff at work lists its type as not allowed (BuffTemplate
    /// NotAllowAdd).
    /// </summary>
    public bool AllowToAdd(int templateId)
    {
        BuffTemplate template = BuffTemplate.GetTemplate(templateId);
        mModifers.RemoveAll(modifer => modifer.IsOver);
        foreach (TarBuff modifer in mModifers)
        {
            if (modifer.Template.NotAllowAddIdList.Contains(template.BuffType))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The new buff replaces one made from the same row, so the same slow starts its time again
    /// rather than stacking, and it dispels the buffs whose type its row lists (RemoveExistBuffers).
    /// </summary>
    public void AddModifer(TarBuff item)
    {
        mModifers.RemoveAll(modifer => modifer.IsOver
            || modifer.Template.TemplateID == item.Template.TemplateID
            || item.Template.RemoveExistBufferId.Contains((int)modifer.BuffType));
        mModifers.Add(item);
    }
}
