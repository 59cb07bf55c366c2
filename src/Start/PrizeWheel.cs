using UnityEngine;

/// <summary>
/// The lucky sling's wheel: an entity type whose prefab turns eight prize nodes around its hub,
/// spawned by the prize-wheel chunk above its launch node.
/// </summary>
internal static class PrizeWheel
{
    internal const string TYPE = "prizeSpinner";
    internal const string TEMPLATE = "tplLuckySling";

    internal static EntityManager.EntityType Type(GameObject manager)
    {
        GameObject templates = Build.Child(manager, TYPE + "Templates").Inactive();
        GameObject go = Build.Prefab("prizeSpinner");
        Build.Child(go, "wheel").Add<SpriteRenderer>("sprite", Build.Art("prize wheel"));
        return Build.Data<EntityManager.EntityType>("m_type", TYPE,
            "m_prefab", go.Add<LevelPrizeSpinner>("m_nodeType", GrabNode.Templates.GAME_PRIZE).Fill(),
            "m_templates", new object[] { Build.Child(templates, TEMPLATE).Add<LevelPrizeSpinnerTemplate>() });
    }
}
