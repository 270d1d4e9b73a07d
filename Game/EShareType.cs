/// <summary>
/// What a Facebook share tells of; the number is the TemplateID of its SocialShareTemplate row
/// and goes to the server with the share's record action. Numbered from 1.
/// </summary>
public enum EShareType
{
    PalaceUpgrade = 1,
    GetAchievements = 2,
    HeroRecruit = 3,
    HeroEvolutionFinish = 4,
    PVPBattle = 5,
    PVEAttack = 6,
    PVEDefense = 7,
    ColletLevel = 8,
    ShareMonsterPVE = 9,
    ShareHeroBattle = 10,
}
