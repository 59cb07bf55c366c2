using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class TestTemplate : EntityTemplateBase
{
    public int m_inits;

    public override void Init()
    {
        m_inits++;
    }
}

public class TestEntity : EntityTemplated<TestTemplate>
{
    public int m_allocations;
    public int m_templateInits;

    public override void OnAllocate()
    {
        m_allocations++;
    }

    public override bool InitTemplate()
    {
        m_templateInits++;
        return true;
    }
}

public class EntityTests
{
    static void Reset()
    {
        Host.Reset(Path.Combine(Path.GetTempPath(), "part1-tests-" + Guid.NewGuid().ToString("N") + ".json"));
    }

    // A manager holding the templated type "thing" (templates tplA, tplB) and the particle "puff".
    static EntityManager MakeManager(out TestTemplate tplA)
    {
        GameObject prefab = Host.Asset("thing");
        TestEntity entityPrefab = prefab.AddComponent<TestEntity>();

        GameObject particle = Host.Asset("puff");
        ParticleSystem ps = particle.AddComponent<ParticleSystem>();
        ps.loop = false;
        ps.duration = 0.5f;
        EntityParticle particlePrefab = particle.AddComponent<EntityParticle>();

        GameObject go = new GameObject("entities");
        EntityManager mgr = go.AddComponent<EntityManager>();
        List<EntityTemplateBase> templates = new List<EntityTemplateBase>();
        foreach (string id in new[] { "tplA", "tplB" })
        {
            GameObject t = new GameObject(id);
            t.SetActive(false);
            t.transform.SetParent(go.transform);
            templates.Add(t.AddComponent<TestTemplate>());
        }
        tplA = (TestTemplate)templates[0];

        EntityManager.EntityType type = new EntityManager.EntityType();
        type.m_type = "thing";
        type.m_prefab = entityPrefab;
        type.m_templates = templates.ToArray();
        mgr.m_types = new[] { type };
        mgr.m_particles = new[] { particlePrefab };
        mgr.Init();
        return mgr;
    }

    [Fact]
    public void Spawn_ReusesDespawnedInstances_WithNewIdAndFreshInit()
    {
        Reset();
        TestTemplate tplA;
        EntityManager mgr = MakeManager(out tplA);
        Assert.Equal(1, tplA.m_inits);
        Assert.Same(tplA, mgr.GetTemplate<TestTemplate>("thing", "tplA"));
        Assert.Equal(2, mgr.GetTemplateList("thing").Count);

        TestEntity a = mgr.Spawn("thing", "tplA", new Vector3(1, 2, 0)) as TestEntity;
        Assert.Same(tplA, a.Template);
        Assert.Equal(new Vector2(1, 2), a.Position);
        Assert.True(a.NotNullOrDespawned());
        int firstId = a.InstanceId;

        a.Despawn();
        a.Despawn();
        Assert.True(a.NotNull());
        Assert.True(a.IsNullOrDespawned());
        Assert.False(a.gameObject.activeSelf);

        TestEntity again = mgr.Spawn("thing", "tplB", new Vector3(3, 4, 0)) as TestEntity;
        Assert.Same(a, again);
        Assert.NotEqual(firstId, again.InstanceId);
        Assert.Equal(1, again.m_allocations);
        Assert.Equal(2, again.m_templateInits);
        Assert.Equal("tplB", again.Template.Id);
        Assert.Equal(new Vector2(3, 4), again.Position);

        TestEntity other = mgr.Spawn("thing", "tplA", Vector3.zero) as TestEntity;
        Assert.NotSame(again, other);
        Assert.Null(mgr.Spawn("thing", "noSuchTemplate", Vector3.zero));
        Assert.Null(mgr.Spawn("noSuchType", null, Vector3.zero));
    }

    [Fact]
    public void ActiveEntities_EnumeratorStaysValidWhenEmpty_AndDespawnAllEmptiesIt()
    {
        Reset();
        TestTemplate tplA;
        EntityManager mgr = MakeManager(out tplA);
        List<EntityBase>.Enumerator it;

        Assert.False(mgr.GetActiveEntities("noSuchType", out it));
        Assert.False(it.MoveNext());
        Assert.False(mgr.GetActiveEntities("thing", out it));
        Assert.False(it.MoveNext());

        EntityBase a = mgr.Spawn("thing", "tplA", Vector3.zero);
        EntityBase b = mgr.Spawn("thing", "tplB", Vector3.zero);
        Assert.True(mgr.GetActiveEntities("thing", out it));
        int count = 0;
        while (it.MoveNext())
        {
            count++;
        }
        Assert.Equal(2, count);

        mgr.DespawnAll();
        Assert.True(a.IsNullOrDespawned() && b.IsNullOrDespawned());
        Assert.False(mgr.GetActiveEntities("thing", out it));
        Assert.False(it.MoveNext());
    }

    [Fact]
    public void Particle_DespawnsItselfWhenDone()
    {
        Reset();
        TestTemplate tplA;
        EntityManager mgr = MakeManager(out tplA);

        EntityParticle p = mgr.SpawnParticle("puff", Vector3.zero, null);
        Assert.True(p.Particle.isPlaying);
        Host.Advance(0.2f);
        Assert.True(p.NotNullOrDespawned());
        Host.Advance(0.5f);
        Assert.True(p.IsNullOrDespawned());
        Assert.Same(p, mgr.SpawnParticle("puff", Vector3.zero, null));
        Assert.Null(mgr.SpawnParticle("", Vector3.zero, null));
    }

    [Fact]
    public void NotNull_TreatsDestroyedUnityObjectsAsNull()
    {
        Reset();
        GameObject go = new GameObject("doomed");
        Assert.True(go.NotNull());
        UnityEngine.Object.Destroy(go);
        Host.Frame();
        Assert.False(go.NotNull());
        Assert.True(go.IsNull());
        Assert.False(((string)null).NotNull());
        Assert.True("x".NotNull());
    }

    [Fact]
    public void MTRandom_IsMT19937_RepeatsForASeed_AndStaysInRange()
    {
        MTRandom r = new MTRandom();
        r.SetSeed(5489);
        // MT19937's first output for its reference seed 5489 is 3499211612; value keeps the top 24 bits.
        Assert.Equal((3499211612u >> 8) / 16777216.0f, r.value(false));

        MTRandom a = new MTRandom();
        MTRandom b = new MTRandom();
        a.SetSeed(42);
        b.SetSeed(42);
        bool differsFromOtherSeed = false;
        MTRandom c = new MTRandom();
        c.SetSeed(43);
        for (int i = 0; i < 2000; i++)
        {
            float va = a.value(i % 2 == 0);
            Assert.Equal(va, b.value(i % 2 == 0));
            differsFromOtherSeed |= va != c.value(i % 2 == 0);
            Assert.InRange(va, 0.0f, 1.0f);
            Assert.True(a.value(false) < 1.0f);
            b.value(false);
            c.value(false);
        }
        Assert.True(differsFromOtherSeed);
    }

    [Fact]
    public void FormatTimer_WritesComponentsFromMaxToMin()
    {
        StringBuilder sb = new StringBuilder("old");
        ExtensionsStringBuilder.TimerComponent days = ExtensionsStringBuilder.TimerComponent.DAYS;
        ExtensionsStringBuilder.TimerComponent hours = ExtensionsStringBuilder.TimerComponent.HOURS;
        ExtensionsStringBuilder.TimerComponent mins = ExtensionsStringBuilder.TimerComponent.MINS;
        ExtensionsStringBuilder.TimerComponent secs = ExtensionsStringBuilder.TimerComponent.SECS;

        ExtensionsStringBuilder.FormatTimer(sb, new TimeSpan(1, 2, 5, 9), mins, days);
        Assert.Equal("1:02:05", sb.ToString());
        ExtensionsStringBuilder.FormatTimer(sb, new TimeSpan(0, 2, 5, 9), mins, days);
        Assert.Equal("2:05", sb.ToString());
        ExtensionsStringBuilder.FormatTimer(sb, new TimeSpan(1, 2, 3, 4), secs, hours);
        Assert.Equal("26:03:04", sb.ToString());
        ExtensionsStringBuilder.FormatTimer(sb, TimeSpan.FromSeconds(-5), mins, days);
        Assert.Equal("0", sb.ToString());

        sb.Clear();
        Assert.Equal("x1205", sb.Append('x').AppendPositiveInt(1205).ToString());
    }
}
