/*
 * Builds the EntityManager prefab under an "entities" root. Each entity type gets an inactive
 * holder child whose children carry its templates, plus an EntityType entry pairing a standalone
 * prefab with those templates; m_types lists them in the order shown. The gib template is made
 * first, because every character template points at it through m_gibs and the gib entry lists it
 * too. Each particle id becomes its own prefab with a short non-looping ParticleSystem. String
 * names tie the parts together: templates name the particles "explosion" and "coinCollect", and
 * level chunks name templates such as "tplSpikes".
 */
using UnityEngine;

/// <summary>
/// The EntityManager prefab: each entity type's prefab and templates, and the particles.
/// </summary>
internal static class Entities
{
    /// <summary>
    /// Order matters: index 0 is the starting character, and CharacterTemplates uses each index to
    /// pick the character set and counts only these ten as playable.
    /// </summary>
    internal static readonly string[] Characters = { CharacterDefines.STARTING_CHARACTER, "gorilla", "lemur", "baboon", "gibbon", "koala", "kangaroo", "wombat", "possum", "quokka" };

    /// <summary>
    /// Ids here must match the particle names that templates use below, such as "explosion" and
    /// "coinCollect"; m_particles keeps this order.
    /// </summary>
    static readonly string[] ParticleIds = {
        "explosion", "grabNodeSnap", "newPrizeEffect", "coinCollect", ParticleDefines.NODE_DUST, ParticleDefines.REVIVE,
        ParticleDefines.PACHINKO_FLASH, ParticleDefines.LUCKY_SLING_COINS, ParticleDefines.LEVEL_BUMP_BIG, ParticleDefines.LEVEL_BUMP_SMALL };

    internal static EntityManager Prefab()
    {
        GameObject go = Build.Prefab("entities");
        GameObject gibs = Holder(go, EntityDefines.GIB);
        GibTemplate gib = Build.Child(gibs, "tplGibs").Add<GibTemplate>("m_sprite", Build.Blank, "m_spawnNum", 1, "m_lifeTime", 1.5f).Fill();

        object[] particles = new object[ParticleIds.Length];
        for (int i = 0; i < particles.Length; i++)
        {
            GameObject p = Build.Prefab(ParticleIds[i]);
            p.Add<ParticleSystem>("loop", false, "duration", 0.5f);
            particles[i] = p.Add<EntityParticle>();
        }

        return go.Add<EntityManager>(
            "m_types", new object[] {
                Type(EntityDefines.CHARACTER, CharacterPrefab(), CharacterTemplates(Holder(go, EntityDefines.CHARACTER), gib)),
                Type(EntityDefines.GRAB_NODE, GrabNodePrefab(), NodeTemplates(Holder(go, EntityDefines.GRAB_NODE))),
                Type(EntityDefines.COLLECTIBLE, CoinPrefab(), new object[] {
                    Build.Child(Holder(go, EntityDefines.COLLECTIBLE), Collectible.Templates.COIN).Add<CollectibleTemplate>("m_sprite", Build.Art("coin"), "m_collectParticle", "coinCollect") }),
                Type(EntityDefines.GIB, GibPrefab(), new object[] { gib }),
                Type(EntityDefines.OBSTACLE, HazardPrefab(), new object[] {
                    Build.Child(Holder(go, EntityDefines.OBSTACLE), "tplSpikes").Add<LevelDecorationTemplate>() }),
                PrizeWheel.Type(go),
                Pachinko.Peg(), Pachinko.Floor(Pachinko.DEATH, TagDefines.DEATH, 10f), Pachinko.Floor(Pachinko.CULL, TagDefines.CULL, 40f),
            },
            "m_particles", particles);
    }

    /// <summary>
    /// A type "x" gets a holder named "xTemplates", made inactive so the templates under it stay
    /// inactive too. Each call adds a new child, so Prefab calls it once per type.
    /// </summary>
    static GameObject Holder(GameObject manager, string type)
    {
        return Build.Child(manager, type + "Templates").Inactive();
    }

    static EntityManager.EntityType Type(string type, EntityBase prefab, object[] templates)
    {
        return Build.Data<EntityManager.EntityType>("m_type", type, "m_prefab", prefab, "m_templates", templates);
    }

    static object[] CharacterTemplates(GameObject holder, GibTemplate gib)
    {
        // Copies Characters and appends MATT and DEAN, leaving Characters itself unchanged, so
        // there are twelve templates in this order.
        string[] ids = new System.Collections.Generic.List<string>(Characters) { CharacterDefines.MATT, CharacterDefines.DEAN }.ToArray();
        object[] templates = new object[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            GameObject t = Build.Child(holder, ids[i]);
            t.Add<SpriteRenderer>("sprite", Build.Art("character " + ids[i]));
            // This child shares its name, CharacterTemplate.OBJ_NAME_FACE, with the face object
            // built in CharacterPrefab.
            Build.Child(t, CharacterTemplate.OBJ_NAME_FACE, 0f, 0.2f).Add<SpriteRenderer>("sprite", Build.Blank);
            Build.Child(t, "mouth", 0f, -0.2f).Add<SpriteRenderer>("sprite", Build.Blank);
            Build.Child(t, "eyeBacking", 0f, 0.3f).Add<SpriteRenderer>("sprite", Build.Blank);
            // Indexes 5 to 9 go to the second set, since 5 / 5 through 9 / 5 give 1. Indexes 0 to
            // 4 and the appended 10 and 11 give 0 or 2 and take the first set. Only indexes below
            // Characters.Length, which is 10, are playable, so MATT and DEAN are not. The display
            // name is "CHAR/" plus the upper-cased id, e.g. "CHAR/GORILLA".
            templates[i] = t.Add<CharacterTemplate>("m_gibs", gib, "m_characterSet", i / 5 == 1 ? Scene.SECOND_SET : Scene.CHARACTER_SET,
                "m_name", "CHAR/" + ids[i].ToUpperInvariant(), "m_isPlayable", i < Characters.Length,
                "m_particleDeath", "explosion", "m_soundDie", "gameDie",
                "m_spriteGrabbingArmLeft", Build.Blank, "m_spriteGrabbingArmRight", Build.Blank);
        }
        return templates;
    }

    static Character CharacterPrefab()
    {
        GameObject go = Build.Prefab("character");
        // The Player layer and tag must be defined in the project: NameToLayer gives -1 for an
        // unknown name, and assigning an undefined tag throws.
        go.layer = LayerMask.NameToLayer("Player");
        go.tag = "Player";
        go.Add<Rigidbody2D>();
        go.Add<CircleCollider2D>("radius", 0.8f);

        // The squash scaler sits between the root and the body sprites.
        GameObject scaler = Build.Child(go, "scaler");
        GameObject body = Build.Child(scaler, "body");
        body.Add<SpriteRenderer>("sprite", Build.Blank);

        GameObject face = Build.Child(body, CharacterTemplate.OBJ_NAME_FACE);
        face.Add<Rigidbody2D>("isKinematic", true);
        face.Add<CharacterFace>("m_eyes", new object[0]).Fill();

        // In front of the body and the nodes, so a press on the character reaches it first.
        GameObject grabber = Build.Child(go, "grabHandle");
        grabber.transform.localPosition = new Vector3(0f, 0f, -1f);
        grabber.layer = LayerMask.NameToLayer("GrabHandle");
        // The handle's trigger radius, 3.22, is about four times the body collider's 0.8, so
        // presses well outside the body still land on it.
        grabber.Add<CircleCollider2D>("radius", 3.22f, "isTrigger", true);

        GameObject disposition = Build.Child(go, "disposition");
        disposition.Add<CharacterDisposition>("m_triggers", new object[] { Build.Data<CharacterDisposition.ExpressionTrigger>(
            "m_stimulus", CharacterDisposition.StimulusType.LOOKAT_BELOW, "m_chance", new RegrowthSelectionParams(),
            "m_responses", new object[] { new CharacterDisposition.ExpressionTrigger.ExpressionTriggerResponse() }) }).Fill();

        // Normal and pachinko jumps get the same mapping here.
        Character c = go.Add<Character>(
            "m_playerScaler", scaler.Add<SquashAndStretch>(),
            "m_bodySprite", body.transform,
            "m_face", face.GetComponent<CharacterFace>(),
            "m_defaultDisposition", disposition.GetComponent<CharacterDisposition>(),
            "m_limbs", new object[0],
            "m_jumpMapping", Build.Range(0.5f, 3.75f, 20f, 40f),
            "m_jumpMappingPachinko", Build.Range(0.5f, 3.75f, 20f, 40f));
        // The handle needs the Character as m_player, so the Character is added first and
        // m_grabber is set afterwards; one Add call could not pass a Character that did not exist
        // yet.
        c.Set("m_grabber", grabber.Add<GrabHandle>("m_player", c));
        return c.Fill();
    }

    static object[] NodeTemplates(GameObject holder)
    {
        string[] ids = {
            GrabNode.Templates.START, GrabNode.Templates.REGULAR, GrabNode.Templates.FAST, GrabNode.Templates.PRIZE,
            GrabNode.Templates.CHAR_SELECT, GrabNode.Templates.CHAR_SELECT_LOCKED, GrabNode.Templates.CREDITS,
            GrabNode.Templates.PRIZE_WHEEL_LAUNCH, GrabNode.Templates.GAME_PRIZE, GrabNode.Templates.PRIZE_WON,
            GrabNode.Templates.REVIVE, GrabNode.Templates.LEVEL_COMPLETE };
        // kinds pairs with ids by index and names the art, e.g. LEVEL_COMPLETE gives "node
        // closing"; both arrays need the same length, or kinds[i] throws when kinds is shorter.
        string[] kinds = { "start", "regular", "fast", "prize", "character select", "locked", "credits", "launch", "wheel prize", "prize won", "revive", "closing" };
        object[] templates = new object[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            string id = ids[i];
            // Only REGULAR, FAST and REVIVE count as play nodes, with a 3 second hang and
            // retracting; every other template, PRIZE included, hangs 0 and never retracts.
            bool menu = id != GrabNode.Templates.REGULAR && id != GrabNode.Templates.FAST && id != GrabNode.Templates.REVIVE;
            // The locked character-select node still counts as a character-select node, and it is
            // the only template that can't be grabbed.
            templates[i] = Build.Child(holder, id).Add<GrabNodeTemplate>(
                "m_sprite", Build.Art("node " + kinds[i]), "m_lightSprite", Build.Blank, "m_backingSprite", Build.Blank,
                "m_isPrizeNode", id == GrabNode.Templates.PRIZE,
                "m_hangTime", menu ? 0f : 3f,
                "m_retracts", !menu,
                "m_notGrabbable", id == GrabNode.Templates.CHAR_SELECT_LOCKED,
                "m_isCharSelectNode", id == GrabNode.Templates.CHAR_SELECT || id == GrabNode.Templates.CHAR_SELECT_LOCKED);
        }
        return templates;
    }

    static GrabNode GrabNodePrefab()
    {
        GameObject go = Build.Prefab("grabNode");
        // Only the root takes the GrabNode layer; the "Grab" tag and the trigger sit on the node
        // child, and the light is passed as its GameObject rather than as a renderer.
        go.layer = LayerMask.NameToLayer("GrabNode");
        GameObject node = Build.Child(go, "node");
        node.tag = "Grab";
        node.Add<SpriteRenderer>();
        node.Add<CircleCollider2D>("radius", 0.6f, "isTrigger", true);
        GameObject light = Build.Child(go, "light");
        light.Add<SpriteRenderer>();
        // bounceUp and bounceUpShadow get the same 0-to-1 curve, and bounceDown gets the reverse.
        return go.Add<GrabNode>("m_node", node.GetComponent<SpriteRenderer>(), "m_light", light, "m_disabledSprite", Build.Art("node retracted"),
            "m_bounceUp", Build.Curve(go, "bounceUp", new Keyframe(0f, 0f), new Keyframe(1f, 1f)),
            "m_bounceDown", Build.Curve(go, "bounceDown", new Keyframe(0f, 1f), new Keyframe(1f, 0f)),
            "m_bounceUpShadow", Build.Curve(go, "bounceUpShadow", new Keyframe(0f, 0f), new Keyframe(1f, 1f))).Fill();
    }

    static Collectible CoinPrefab()
    {
        GameObject go = Build.Prefab("coin");
        go.layer = LayerMask.NameToLayer("Collectible");
        go.Add<SpriteRenderer>();
        go.Add<CircleCollider2D>("radius", 0.5f, "isTrigger", true);
        return go.Add<Collectible>("m_spriteRender", go.GetComponent<SpriteRenderer>());
    }

    static Gib GibPrefab()
    {
        GameObject go = Build.Prefab("gib");
        go.Add<SpriteRenderer>();
        go.Add<Rigidbody2D>();
        // The gib's collider is not a trigger, unlike the coin's and the node's, so gibs collide
        // physically.
        go.Add<CircleCollider2D>("radius", 0.1f);
        return go.Add<Gib>();
    }

    /// <summary>
    /// A hazard: a decoration whose collider kills on touch.
    /// </summary>
    static LevelDecoration HazardPrefab()
    {
        GameObject go = Build.Prefab("spikes");
        // The layer and the tag are both "Death"; the 1.5 by 0.5 trigger sits on the root, while
        // the art is on a child.
        go.layer = LayerMask.NameToLayer("Death");
        go.tag = "Death";
        go.Add<BoxCollider2D>("size", new Vector2(1.5f, 0.5f), "isTrigger", true);
        Build.Child(go, "sprite").Add<SpriteRenderer>("sprite", Build.Art("spikes"));
        return go.Add<LevelDecoration>().Fill();
    }
}
