using UnityEngine;
using UnityEngine.InputSystem;

public class VehicleController : MonoBehaviour
{
    [Header("Wheel Colliders")]
    public WheelCollider frontLeftCollider;
    public WheelCollider frontRightCollider;
    public WheelCollider rearLeftCollider;
    public WheelCollider rearRightCollider;

    [Header("Wheel Meshes")]
    public Transform frontLeftMesh;
    public Transform frontRightMesh;
    public Transform rearLeftMesh;
    public Transform rearRightMesh;

    [Header("Physics & Settings")]
    public float motorTorque = 1500f; // Acceleration force
    public float maxSteerAngle = 30f;  // Max rotation angle for front wheels
    public float brakeForce = 3000f;   // Braking power
    public Transform centerOfMass;     // Useful to lower the car's center of gravity for stability

    // Internal States
    private float currentSteerAngle;
    private float currentBrakeForce;
    private float verticalInput;
    private float horizontalInput;
    private bool isBraking;

    private Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();

        // Set the center of mass if a reference point exists in the scene (e.g. an empty child object)
        if (centerOfMass != null)
        {
            // rb.centerOfMass is in the body's local space, so the marker should be a direct child
            // of this object for localPosition to match.
            rb.centerOfMass = centerOfMass.localPosition;
        }
    }

    private void Update()
    {
        // Inputs are read each frame and held in fields until the next physics step applies them.
        GetInputs();
        UpdateWheelMeshes(); // Handled in Update() for ultra-smooth visual rotation
    }

    private void FixedUpdate()
    {
        HandleMotor();
        HandleSteering();
    }

    // New Input managing (W/S to move forward/backward, A/D to steer)
    private void GetInputs()
    {
        // VERTICAL: W or S
        if (Keyboard.current == null) return;

        // W gives +1 and S gives -1. Holding both cancels to zero torque.
        float forwardInput = (Keyboard.current.wKey.isPressed) ? 1f : 0f;
        float backwardInput = (Keyboard.current.sKey.isPressed) ? -1f : 0f;
        verticalInput = forwardInput + backwardInput;

        // HORIZONTAL: A or D
        float rightInput = (Keyboard.current.dKey.isPressed) ? 1f : 0f;
        float leftInput = (Keyboard.current.aKey.isPressed) ? -1f : 0f;
        horizontalInput = rightInput + leftInput;

        // BRAKE: Space
        isBraking = Keyboard.current.spaceKey.isPressed;
    }

    private void HandleMotor()
    {
        // Torque is rewritten every physics step, so releasing the keys drops it to zero. With the
        // defaults it ranges from -1500 to 1500.
        float motor = verticalInput * motorTorque;
        
        // Apply torque to all wheels for All-Wheel Drive (AWD)
        rearLeftCollider.motorTorque = motor;
        rearRightCollider.motorTorque = motor;
        frontLeftCollider.motorTorque = motor;
        frontRightCollider.motorTorque = motor;

        // Apply global brakes
        currentBrakeForce = isBraking ? brakeForce : 0f;
        // Braking does not cancel the motor. Both torques apply together while Space is held.
        frontLeftCollider.brakeTorque = currentBrakeForce;
        frontRightCollider.brakeTorque = currentBrakeForce;
        rearLeftCollider.brakeTorque = currentBrakeForce;
        rearRightCollider.brakeTorque = currentBrakeForce;
    }

    private void HandleSteering()
    {
        // With the default limit, A maps to -30 degrees and D to +30. Both keys together give
        // zero.
        currentSteerAngle = maxSteerAngle * horizontalInput;
        
        // Steering is strictly applied to the front wheel colliders
        frontLeftCollider.steerAngle = currentSteerAngle;
        frontRightCollider.steerAngle = currentSteerAngle;
    }

    // Synchronizes the visual mesh positions with the invisible colliders
    private void UpdateWheelMeshes()
    {
        UpdateSingleWheel(frontLeftCollider, frontLeftMesh);
        UpdateSingleWheel(frontRightCollider, frontRightMesh);
        UpdateSingleWheel(rearLeftCollider, rearLeftMesh);
        UpdateSingleWheel(rearRightCollider, rearRightMesh);
    }

    private void UpdateSingleWheel(WheelCollider col, Transform mesh)
    {
        // GetWorldPose retrieves the exact position AND rotation of the wheel in a single call
        col.GetWorldPose(out Vector3 pos, out Quaternion rot);

        // The pose includes steer and spin, so each mesh pivot must sit at its wheel centre.
        mesh.position = pos;
        mesh.rotation = rot;
    }
}
