using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SettlementTests : SceneTest
    {
        private static BurnedWorldGroup BurnedGroup(params int[] days)
        {
            var group = Make<BurnedWorldGroup>("Burned Settlement");
            group.BurnStages = new BurnedWorldGroup.BurnStageDesc[days.Length];
            for (int i = 0; i < days.Length; i++)
            {
                var visual = new GameObject("Stage " + i);
                visual.transform.SetParent(group.transform, false);
                group.BurnStages[i] = new BurnedWorldGroup.BurnStageDesc { Visual = visual, Day = days[i] };
            }
            return group;
        }

        private static void PassToDay(int day)
        {
            TimeManager.Instance.CurrentWorldHour = day * 24f - 0.01f;
            Engine.Frame();
        }

        [Fact]
        public void BurnedSettlementMovesToTheNextStageEachDayAndIsDestroyedAfterTheLast()
        {
            var renderer = Make<DetailRenderer>();
            TimeManager.Instance.WorldHoursPerSecond = 1f;
            var group = BurnedGroup(2, 5);
            Engine.Frame();
            Assert.True(group.BurnStages[0].Visual.activeSelf);
            Assert.Contains(group, BurnedWorldGroup.AllBurnedGroups);

            PassToDay(3);
            Assert.False(group.BurnStages[0].Visual.activeSelf);
            Assert.True(group.BurnStages[1].Visual.activeSelf);
            Assert.True(renderer.DetailUpdates >= 2);

            PassToDay(6);
            Engine.Frame();
            Assert.True(group == null);
            Assert.DoesNotContain(group, BurnedWorldGroup.AllBurnedGroups);
        }

        [Fact]
        public void BurnedSettlementPastItsLastStageKeepsTheLastVisualWhenItMayNotBeDestroyed()
        {
            var group = BurnedGroup(2, 5);
            TimeManager.Instance.CurrentWorldHour = 10 * 24f;
            group.CheckStage(false);
            Assert.False(group.BurnStages[0].Visual.activeSelf);
            Assert.True(group.BurnStages[1].Visual.activeSelf);
        }
    }
}
