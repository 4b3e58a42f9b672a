/*
 * Checks AttackManager.DoAttack and AttackOptions through a FakeTarget: options set by the fill
 * callback reach the target but not a later attack, the target's answer becomes the result, and
 * only the manager can make options.
 */
using System;
using Xunit;

public class AttackTests
{
    [Fact]
    public void DoAttackFillsFreshOptionsAndReturnsWhatTheTargetAnswers()
    {
        var target = new FakeTarget();
        // This attack sets Critical, so the next attack must see it absent.
        AttackManager.DoAttack(null, target, 1, DamageType.Melee, 1, o => o[AttackOption.Critical] = true);

        // Starts true so that the assertion shows the option was actually read as false.
        bool critical = true;
        target.OnAttacked = o =>
        {
            critical = o.TryGet(AttackOption.Critical, false);
            return true;
        };
        bool killed = AttackManager.DoAttack(null, target, 7, DamageType.Melee, 1);

        Assert.True(killed);
        Assert.False(critical);
        Assert.Equal(7, target.LastDamage);
    }

    [Fact]
    public void DoAttackOnNoTargetThrowsAfterFillingTheOptions()
    {
        bool filled = false;
        // The fill callback runs before the throw for the null target.
        Assert.Throws<Exception>(() => AttackManager.DoAttack(null, null, 1, DamageType.Melee, 1, o => filled = true));
        Assert.True(filled);
    }

    [Fact]
    public void TryGetGivesTheDefaultWhenMissingAndChecksTheType()
    {
        var target = new FakeTarget();
        target.OnAttacked = o =>
        {
            Assert.Equal(5, o.TryGet(AttackOption.DealerUnitId, 5));
            Assert.Throws<Exception>(() => o.TryGet(AttackOption.Critical, 0));
            // With the third argument false, the mismatched type does not throw, and the result is
            // 0 rather than the default 9.
            Assert.Equal(0, o.TryGet(AttackOption.Critical, 9, false));
            return false;
        };

        AttackManager.DoAttack(null, target, 1, DamageType.Range, -1, o => o[AttackOption.Critical] = true);

        Assert.Equal(1, target.Hits);
    }

    [Fact]
    public void OnlyAttackManagerOwnsTheOptions()
    {
        AttackManager.DoAttack(null, new FakeTarget(), 1, DamageType.Melee, 1);

        Assert.Throws<Exception>(() => new AttackOptions());
    }
}
