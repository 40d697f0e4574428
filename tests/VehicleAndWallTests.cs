/*
 * Builds small scenes by hand from new GameObjects and advances time with Host.Run, checking a
 * Vehicle's turns at trigger crossings and a Wall's material alpha as the player moves.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Vehicle and Wall on the engine stand-in: physics triggers, the player loop, Lerp and materials.</summary>
public class VehicleAndWallTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this clears Host before each one.
    /// </summary>
    public VehicleAndWallTests() => Host.Reset();

    static GameObject Crossing(Vector3 position)
    {
        var go = new GameObject("Crossing") { layer = 14 };
        go.transform.position = position;
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    [Fact]
    public void VehicleTurnsLeftAtACrossingThenUTurnsAtTheNext()
    {
        var car = new GameObject("Car");
        car.AddComponent<BoxCollider>();
        car.AddComponent<Rigidbody>();
        var vehicle = car.AddComponent<Vehicle>();
        vehicle.MyWay = new[] { Vehicle.Directions.LEFT, Vehicle.Directions.TURN };
        Crossing(new Vector3(0, 0, 10));

        // After 1 s the car has gone about 6 units toward the crossing at z 10; 4.4 s in, it has
        // turned left to a yaw of 270.
        Host.Run(1f);
        Assert.Equal(6f, car.transform.position.z, 1);
        Host.Run(0.8f);
        Host.Run(2.6f);
        Assert.Equal(270f, car.transform.eulerAngles.y, 0);

        // The next crossing goes 10 units ahead on the new heading, and the U-turn there turns 270
        // round to 90.
        Vector3 next = car.transform.position + car.transform.forward * 10f;
        Crossing(next);
        Host.Run(2f);
        Assert.Equal(90f, car.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void WallFadesInNearThePlayerAndClearsWhenHeLeaves()
    {
        var player = new GameObject("Player");
        var wallObject = new GameObject("Wall");
        var renderer = wallObject.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material();
        var wall = wallObject.AddComponent<Wall>();
        wall.PlayerTransform = player.transform;
        wall.DistancePosition = 100f;
        player.transform.position = new Vector3(80, 0, 0);

        // With the player 80 units away and DistancePosition 100, the alpha still reads 0 at 0.9
        // s, rises by 1.3 s and keeps rising, capped at 0.5.
        Host.Run(0.9f);
        Assert.Equal(0f, renderer.sharedMaterial.color.a, 2);
        Host.Run(0.4f);
        float rising = renderer.sharedMaterial.color.a;
        Host.Run(0.3f);
        Assert.InRange(rising, 0.05f, 0.49f);
        Assert.InRange(renderer.sharedMaterial.color.a, rising, 0.5f);

        // Moving the player to the origin brings the alpha back to 0 within a second.
        player.transform.position = Vector3.zero;
        Host.Run(1f);
        Assert.Equal(0f, renderer.sharedMaterial.color.a, 3);
    }
}
