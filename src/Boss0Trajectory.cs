/*
 * Fires a boss attack as a coroutine: several volleys, called teams, each a fan of bullets rotated
 * around the given direction, with a wait between teams. Each team's fan is shifted by a small
 * extra angle, so successive volleys do not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using Evterel.Math;
using UnityEngine;

public class Boss0Trajectory : BaseTrajectory
{
    public int ArrowTeamNumber = 3;
    public int ArrowEveryTeamNumber = 6;
    public float ArrowIntervalAdjoin = 18;
    public float ArrowTimeBetweenTwoTeams = 0.5f;

    public override IEnumerator Shooting(BaseCharacter attacker, Vector2 direction, GameObject bulletPrefab, Transform gameContainer)
    {
        for (int k = 0; ; k++)
        {
            // Shifts the team's fan by up to half an interval either way. With the defaults, phi
            // is (k - 1) * 9 degrees, giving -9, 0 and +9 degrees for the three teams. With only
            // one team, phi is 0.
            float phi = ArrowTeamNumber > 1 ? (k - (ArrowTeamNumber - 1) * 0.5f) * ArrowIntervalAdjoin / (ArrowTeamNumber - 1) * Mathf.Deg2Rad : 0;
            for (int i = 0; i < ArrowEveryTeamNumber; i++)
            {
                // Spaces the bullets one interval apart around the centre. With 6 bullets and 18
                // degrees, the offsets are -45, -27, -9, 9, 27 and 45 degrees, plus phi.
                float theta = (i - (ArrowEveryTeamNumber - 1) * 0.5f) * ArrowIntervalAdjoin * Mathf.Deg2Rad + phi;

                var x = direction.x;
                var y = direction.y;

                var cos = Mathf.Cos(theta);
                var sin = Mathf.Sin(theta);

                // Rotates the direction by theta using the standard 2D rotation matrix.
                Vector2 curDir = new Vector2(x * cos - y * sin, x * sin + y * cos);
                var bullet = PrefabHelper.InstantiateAndReset<Bullet>(bulletPrefab, gameContainer);
                bullet.Initialize(attacker, curDir);
            }
            // Ends the coroutine after the last team, before the wait, so there is no pause after
            // the final volley. If the team count is 1 or less, only the first team is fired.
            if (k >= ArrowTeamNumber - 1)
            {
                break;
            }
            yield return new WaitForSeconds(ArrowTimeBetweenTwoTeams);
        }
    }
}
