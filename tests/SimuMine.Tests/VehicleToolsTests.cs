using System.IO;
using System.Reflection;
using UnityEngine;
using VehiclePhysics;
using Xunit;

public class VehicleToolsTests : TestScene
{
    [Fact]
    public void SimucubeSettingsFillEveryFieldOfTheWheelInput()
    {
        var fields = typeof(SimucubeFileSettingsUtils.SimucubeFileSettings).GetFields();
        var json = new System.Text.StringBuilder("{");
        for (int i = 0; i < fields.Length; i++)
        {
            string value = fields[i].FieldType == typeof(bool) ? "true" : (i + 1).ToString() + (fields[i].FieldType == typeof(float) ? ".5" : "");
            json.Append((i > 0 ? "," : "") + "\"" + fields[i].Name + "\":" + value);
        }
        string file = TempFile("simucube.json", json.Append("}").ToString());
        var input = new GameObject("Wheel").AddComponent<JALTALOR_VPWheelDeviceInput>();

        SimucubeFileSettingsUtils.LoadFromJSON(file, input);

        for (int i = 0; i < fields.Length; i++)
        {
            object expected = fields[i].FieldType == typeof(bool) ? true : fields[i].FieldType == typeof(float) ? (object)(i + 1.5f) : i + 1;
            Assert.Equal(expected, typeof(JALTALOR_VPWheelDeviceInput).GetField(fields[i].Name).GetValue(input));
        }
        string missing = Path.Combine(Path.GetDirectoryName(file), "missing", "simucube.json");
        Assert.Throws<FileNotFoundException>(() => SimucubeFileSettingsUtils.LoadFromJSON(missing, input));
    }

    [Fact]
    public void VehicleSizeGizmoDrawsTheEndsAndTheBoundsOfTheVehicle()
    {
        var vehicleObject = new GameObject("Vehicle");
        vehicleObject.transform.position = new Vector3(10, 0, 5);
        vehicleObject.transform.rotation = Quaternion.Euler(0, 90, 0);
        vehicleObject.AddComponent<VehicleBase>();
        var body = new GameObject("Body").AddComponent<BoxCollider>();
        body.transform.SetParent(vehicleObject.transform, false);
        body.center = new Vector3(0, 1, 0.5f);
        body.size = new Vector3(2, 2, 4);
        var hidden = new GameObject("OtherLayer").AddComponent<BoxCollider>();
        hidden.transform.SetParent(vehicleObject.transform, false);
        hidden.gameObject.layer = 5;
        hidden.size = new Vector3(50, 50, 50);
        var gizmo = vehicleObject.AddComponent<VehicleSizeTest>();

        gizmo.OnDrawGizmos();

        Assert.Equal(3, Gizmos.Drawings.Count);
        AssertNear(new Vector3(12.5f, 1, 5), Gizmos.Drawings[0].center);
        AssertNear(new Vector3(8.5f, 1, 5), Gizmos.Drawings[1].center);
        Assert.Equal(Color.blue, Gizmos.Drawings[0].color);
        AssertNear(new Vector3(0, 1, 0.5f), Gizmos.Drawings[2].center);
        AssertNear(new Vector3(2, 2, 4), Gizmos.Drawings[2].size);
        AssertNear(new Vector3(12.5f, 1, 5), Gizmos.Drawings[2].matrix.MultiplyPoint3x4(new Vector3(0, 1, 2.5f)));
        Assert.Equal(Matrix4x4.identity, Gizmos.matrix);
    }
}
