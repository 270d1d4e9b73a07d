/*
 * Fills one panel from a single MonsterTemplate and shows it. The close button, wired in Start,
 * hides the panel again, so the panel stays in the scene between uses.
 */
using UnityEngine;

/// <summary>
/// The details of a monster of the training panel, shown when its info button is clicked and
/// hidden with ButtonClose.
/// </summary>
public class TrainingMonsterInfo : MonoBehaviour
{
    public UIButton ButtonClose;
    public UILocalize Name;
    public UILocalize Info;
    public UISprite Face;
    public UILabel LevelValue;
    public UILabel HealthValue;
    public UILabel DamageValue;
    public UILabel MagicDamageValue;
    public UILabel PhysicalDefenseValue;
    public UILabel MagicDefenseValue;
    public UILabel PopulaValue;
    public UISprite CostType;
    public UILabel CostValue;
    public UILabel TrainingTimeValue;
    public UILocalize Speed;
    public UILocalize Range;
    public UILocalize FavoriteTarget;

    void Start()
    {
        ButtonClose.onClick.Add(new EventDelegate(OnClickClose));
    }

    public void UpdateInfo(MonsterTemplate template)
    {
        // UpdateInfo also shows the panel, so callers need no separate show step, and each call
        // overwrites every field from the new template.
        gameObject.SetActive(true);
        // Names and Informations are read at index 1, and the entry is passed to SetKey as a
        // localization key, not shown as text.
        Name.SetKey(template.Names[1]);
        Info.SetKey(template.Informations[1]);
        Face.spriteName = template.Face;
        LevelValue.text = template.Level + string.Empty;
        HealthValue.text = template.Health + string.Empty;
        DamageValue.text = template.Damage + string.Empty;
        MagicDamageValue.text = template.MagicDamage + string.Empty;
        PhysicalDefenseValue.text = template.PhysicalDefense + string.Empty;
        MagicDefenseValue.text = template.MagicDefense + string.Empty;
        PopulaValue.text = template.Population + string.Empty;
        // The sprite is picked by the currency enum member's name, so the atlas needs a sprite of
        // that name for each currency used.
        CostType.spriteName = template.EnlistCurrencyType.ToString();
        CostValue.text = template.EnlistCosts + string.Empty;
        // EnlistTime is formatted by the same GetTimeString that TrainingIcon uses for its
        // countdown.
        TrainingTimeValue.text = GameWorld.GetTimeString(template.EnlistTime);
        Speed.SetKey(template.SpeedKey);
        Range.SetKey(template.RangeKey);
        FavoriteTarget.SetKey(template.FavoriteTargetText);
    }

    private void OnClickClose()
    {
        gameObject.SetActive(false);
    }
}
