/*
 * Drives a car from player input. Each physics step reads the steering, throttle and turbo axes
 * and spends the shared turbo reserve in Globais. It also turns the steerable wheel transforms and
 * advances a motor speed that is handed to the driven Wheel components. Main links the four Wheel
 * components back to this car, so it has to run before a driving FixedUpdate uses them. Start
 * caches renderers and sounds found by scene path. SetShade fades those materials between bright
 * and dark by restarting the SetColorK coroutine.
 */
using System;
using UnityEngine;

[Serializable]
public class Car : MonoBehaviour
{
    public Transform wheelFL;
    public Transform wheelFR;
    public Transform wheelBL;
    public Transform wheelBR;
    public bool frontWheelSteering;
    public bool rearWheelSteering;
    public bool frontWheelDrive;
    public bool rearWheelDrive;
    public float minSteeringAngle;
    public float maxSteeringAngle;
    public float highSpeed;
    public float motorMass = 1f;
    public float motorDrag;
    public float maxAcceleration;
    public float maxMotorSpeed;
    public float minTorque;
    public float maxTorque;
    /// <summary>
    /// Extra throttle multiplier per unit of the Turbo axis.
    /// </summary>
    public float turboPower = 2f;
    /// <summary>
    /// Reserve drained per physics step per unit of Vertical times Turbo.
    /// </summary>
    public float turboDown = 0.1f;
    public Vector3 centerOfMass;
    Wheel scriptWheelFL;
    Wheel scriptWheelFR;
    Wheel scriptWheelBL;
    Wheel scriptWheelBR;
    public float steeringInput;
    public float motorInput;
    public float motorTorque;
    public float motorAccel;
    public float motorSpeed;
    public float steeringAngle;
    Renderer bodyCor;
    Renderer bodyJanelas;
    Renderer bodyPlaca;
    Renderer bodyReflexivo;
    Renderer bodyTransparente;
    Renderer bodyAdd;
    Renderer wheelRenderer;
    Color bodyCorColor;
    Color bodyJanelasColor;
    Color bodyPlacaColor;
    Color bodyReflexivoColor;
    Color bodyTransparenteColor;
    Color bodyAddColor;
    Color wheelRendererColor;
    /// <summary>
    /// Current shade target; SetColorK reads it to choose the fade direction.
    /// </summary>
    bool dark;
    /// <summary>
    /// Turbo state from the previous physics step, used to detect when turbo switches on or off.
    /// </summary>
    bool lastTurbo;
    AudioSource turboSound;
    public bool turboOn;
    public MotionBlur motionBlur;

    public void Start()
    {
        // Looked up by scene path rather than among this object's children, so these objects must
        // exist when Start runs.
        bodyCor = GameObject.Find("Graphics/BodyCor").renderer;
        bodyJanelas = GameObject.Find("Graphics/BodyJanelas").renderer;
        bodyPlaca = GameObject.Find("Graphics/BodyPlaca").renderer;
        bodyReflexivo = GameObject.Find("Graphics/BodyReflexivo").renderer;
        bodyTransparente = GameObject.Find("Graphics/BodyTransparente").renderer;
        bodyAdd = GameObject.Find("Graphics/BodyAdd").renderer;
        wheelRenderer = GameObject.Find("FL Wheel/Graphic/Wheel").renderer;
        audio.loop = true;
        audio.Play();
        bodyCor.material.color = Globais.prismaColor;
        turboSound = GameObject.Find("Sounds/Nitro").audio;
        motionBlur = (MotionBlur) GameObject.Find("Main Camera").GetComponent("MotionBlur");
    }

    public void FixedUpdate()
    {
        steeringInput = Input.GetAxis("Horizontal");

        // Throttle is zero while the body is kinematic. Forward throttle with turbo left is scaled
        // by 1 plus Turbo times turboPower, so Vertical 1, Turbo 1 and turboPower 2 give 3.
        // Reverse throttle is never boosted.
        motorInput = rigidbody.isKinematic ? 0f : Input.GetAxis("Vertical") * (Input.GetAxis("Vertical") > 0 && Globais.turbo > 0 ? 1f + Input.GetAxis("Turbo") * turboPower : 1f);
        // The product is positive only when both axes share a sign and reserve remains.
        if (Input.GetAxis("Vertical") * Input.GetAxis("Turbo") * Globais.turbo > 0 && !rigidbody.isKinematic)
        {
            // Drains the reserve and keeps it within 0 to turboMax; for example, 100 minus 1 times
            // 1 times 0.1 leaves 99.9.
            Globais.turbo = Mathf.Clamp(Globais.turbo - Input.GetAxis("Vertical") * Input.GetAxis("Turbo") * turboDown, 0f, Globais.turboMax);
            turboOn = true;
            // Sound and strong blur start only on the step where turbo switches on, not on every
            // held step.
            if (!lastTurbo)
            {
                lastTurbo = true;
                turboSound.Play();
                motionBlur.blurAmount = 0.8f;
            }
        }
        else
        {
            turboOn = false;
            if (lastTurbo)
            {
                lastTurbo = false;
                // Restores the weaker blur once when turbo stops.
                motionBlur.blurAmount = 0.3f;
            }
        }

        // The look direction is (s, 0, 1 minus |s|) with s equal to input times steeringAngle over
        // 90; input 1 and angle 45 give (0.5, 0, 0.5), a 45 degree yaw. It uses the steeringAngle
        // from the previous step.
        if (frontWheelSteering) wheelFL.localRotation = wheelFR.localRotation = Quaternion.LookRotation(new Vector3(steeringInput * (steeringAngle / 90), 0f, 1 - Mathf.Abs(steeringInput * (steeringAngle / 90))));
        // Rear wheels turn opposite to the front because x is negated.
        if (rearWheelSteering) wheelBL.localRotation = wheelBR.localRotation = Quaternion.LookRotation(new Vector3(-steeringInput * (steeringAngle / 90), 0f, 1 - Mathf.Abs(steeringInput * (steeringAngle / 90))));

        if (frontWheelDrive || rearWheelDrive)
        {
            // Torque falls from maxTorque/30 at rest to minTorque/30 at maxMotorSpeed and is
            // scaled by throttle size; Lerp clamps the fraction to 0 to 1.
            motorTorque = Mathf.Lerp(maxTorque / 30, minTorque / 30, motorSpeed / maxMotorSpeed) * Mathf.Abs(motorInput);
            // Flooring torque at 1 keeps it a positive divisor for the drag step below.
            if (motorTorque < 1) motorTorque = 1;
            // Acceleration tapers to zero at maxMotorSpeed, so throttle adds no more speed there.
            motorAccel = Mathf.Lerp(maxAcceleration, 0f, motorSpeed / maxMotorSpeed);
            // Steering range narrows from maxSteeringAngle when still to minSteeringAngle at
            // highSpeed or above.
            steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, rigidbody.velocity.magnitude / highSpeed);
            // Input 1, accel 10, mass 1 and a step of 0.02 add 0.2.
            motorSpeed += motorInput * motorAccel / motorMass * Time.fixedDeltaTime;

            // Wheels get the speed before drag, so drag shows on the next step.
            if (frontWheelDrive) scriptWheelFL.speed = scriptWheelFR.speed = motorSpeed;
            if (rearWheelDrive) scriptWheelBL.speed = scriptWheelBR.speed = motorSpeed;
            
            // Higher torque weakens drag; speed 10, drag 1, torque 1 and a step of 0.02 remove
            // 0.2.
            motorSpeed -= motorSpeed * motorDrag / motorTorque * Time.fixedDeltaTime;
        }

        // Pitch rises from 0.6 at rest to 1.2 at maxMotorSpeed and drops with slow motion.
        audio.pitch = (0.6f + 0f * Mathf.Abs(motorInput) + 0.6f * Mathf.Abs(motorSpeed) / maxMotorSpeed) * Time.timeScale;

        // The extra body renderer shows only while Vertical is negative.
        if (Input.GetAxis("Vertical") < 0) bodyAdd.enabled = true; else bodyAdd.enabled = false;
    }

    /// <summary>
    /// Moves grey level r toward final by 2 per second, clamped to 0.4 to 1, and tints the body's
    /// prismaColor with it. It ends once r reaches exactly 0.4 or 1, as SetShade requests.
    /// </summary>
    public System.Collections.IEnumerator SetColorK(float final)
    {
        // Starting from the current window brightness lets an interrupted fade continue from where
        // it stopped.
        var r = bodyJanelas.material.color.r;
        var c = new Color(1f, 1f, 1f, 1f);
        while (r != final)
        {
            // Yields first, so each change lands on a later frame.
            yield return null;
            r = Mathf.Clamp(r + (dark ? -1 : 1) * 2 * Time.deltaTime, 0.4f, 1f);
            c.r = r;
            c.g = r;
            c.b = r;
            bodyCor.material.color = Globais.prismaColor * c;
            bodyJanelas.material.color = c;
            bodyJanelas.material.SetColor("_SpecColor", c);
            bodyJanelas.material.SetFloat("_Shininess", r);
            bodyPlaca.material.color = c;
            bodyReflexivo.material.color = c;
            wheelRenderer.material.color = c;
        }
    }

    public void SetShade(bool dark)
    {
        // Repeated requests for the same shade are ignored.
        if (this.dark == dark)
        {
            return;
        }
        this.dark = dark;
        if (dark)
        {
            // StopCoroutine by name only finds coroutines started by name, which keeps a single
            // fade running.
            StopCoroutine("SetColorK");
            StartCoroutine("SetColorK", 0.4f);
        }
        else
        {
            StopCoroutine("SetColorK");
            StartCoroutine("SetColorK", 1f);
        }
    }

    public void AddForceOnMotor(float force)
    {
        // Force 5 with torque 2 adds 2.5 to the speed.
        motorSpeed += force / motorTorque;
    }

    public void Main()
    {
        rigidbody.centerOfMass = centerOfMass;
        scriptWheelFL = (Wheel) wheelFL.GetComponent(typeof(Wheel));
        scriptWheelFR = (Wheel) wheelFR.GetComponent(typeof(Wheel));
        scriptWheelBL = (Wheel) wheelBL.GetComponent(typeof(Wheel));
        scriptWheelBR = (Wheel) wheelBR.GetComponent(typeof(Wheel));
        // Each wheel gets a back-reference to this car.
        scriptWheelFL.car = this;
        scriptWheelFR.car = this;
        scriptWheelBL.car = this;
        scriptWheelBR.car = this;
        // The driven flags are only set here, never cleared.
        if (frontWheelDrive) scriptWheelFL.driven = scriptWheelFR.driven = true;
        if (rearWheelDrive) scriptWheelBL.driven = scriptWheelBR.driven = true;
    }
}
