using UnityEngine;

// Class dealing with inverse kinematics
// Based on Mecanim Humanoid retargetting driving a thrid person character (smooth, elegant and very different

public class IKSimple : IKSolver {
    public int maxIterations = 100;

    /// <summary>
    /// Needs at least three bones, with bones[0] as the root and the last as the effector. Middle
    /// joints are bent until the root-to-effector distance matches root-to-target within
    /// positionAccuracy, then the root is turned toward the target.
    /// </summary>
    public override void Solve(Transform[] bones, Vector3 target) {
        Transform effector = bones[bones.Length - 1]; // last bone is the arm/leg

        Vector3[] forwardNormals = new Vector3[bones.Length - 2]; // placeholder vector for the normal of the forward normals of the plane formed by the three bones
        float[] phi = new float[bones.Length - 2]; // bone angles triangle -> acos((a^2+b^2-c^2) / (2*a*b))
        Quaternion[] rotationIn = new Quaternion[bones.Length - 2]; // placeholder quaternion to hold the temporary quaternions

        for (int i = 0; i < bones.Length - 2; i++) {
            forwardNormals[i] = Vector3.Cross(bones[i + 1].position - bones[i].position, bones[i + 2].position - bones[i + 1].position);
            // The normal is kept in bones[i]'s local frame, which matches bones[i +
            // 1].localRotation when bones[i] is its parent.
            forwardNormals[i] = Quaternion.Inverse(bones[i].rotation) * forwardNormals[i];
            forwardNormals[i] = forwardNormals[i].normalized;

            // phi is the joint angle at bones[i + 1]; 180 means the segments are straight.
            phi[i] = Vector3.Angle(bones[i + 1].position - bones[i].position, bones[i + 1].position - bones[i + 2].position);
            rotationIn[i] = bones[i + 1].localRotation;
        }

        float[] armLegLength = new float[bones.Length - 1]; // placeholder vector for the linear segments of the bones
        float totalArmLegLength = 0f;

        for (int i = 0; i < bones.Length - 1; i++) {
            armLegLength[i] = (bones[i + 1].position - bones[i].position).magnitude;
            totalArmLegLength += armLegLength[i];
        }

        // This overwrites the base default on every call; segments of 0.5 and 0.5 give 0.001.
        positionAccuracy = totalArmLegLength*0.001f; // 0.1% of the leg/arm length. We keep on calculating untill we are close to this distance

        // Calculate delta
        float delta = (effector.position - bones[0].position).magnitude;
        float targetDistance = (target - bones[0].position).magnitude;
        float lower, upper;
        bool targetFurther = false;
        bool targetNearer = false;

        if (targetDistance > delta) {
            targetFurther = true;
            upper = 1f;
            lower = 0f;
        }
        else {
            targetNearer = true;
            upper = 1f;
            lower = 0f;
        }

        int iterations = 0;
        // The loop stops at tolerance or maxIterations. The root rotation below is applied either
        // way.
        while (Mathf.Abs(delta - targetDistance) > positionAccuracy && iterations < maxIterations) {
            iterations++;

            float alpha;

            if (!targetFurther) {
                alpha = upper;
            }
            else {
                alpha = (lower + upper) / 2f;
            }

            for (int i = 0; i < bones.Length - 2; i++) {
                float psi;

                if (!targetNearer) {
                    // alpha 0 straightens the joint to 180 and alpha 1 keeps phi. With phi 90 and
                    // alpha 0.5, psi is 135 and delPhi is -45.
                    psi = Mathf.Lerp(180f, phi[i], alpha);
                }
                else {
                    // When the target is nearer, each unit of alpha bends 30 degrees past phi:
                    // with phi 90, alpha 1 gives 60 and alpha 2 gives 30.
                    psi = phi[i] * (1f - alpha) + (phi[i] - 30f) * alpha;
                }

                float delPhi = phi[i] - psi;

                Quaternion q = Quaternion.AngleAxis(delPhi, forwardNormals[i]);
                Quaternion pRotInt = q * rotationIn[i];
                bones[i + 1].localRotation = pRotInt;
            }

            delta = (effector.position - bones[0].position).magnitude;
            if (targetDistance > delta) {
                targetFurther = true;
            }

            if (targetFurther) {
                if (targetDistance > delta) {
                    upper = alpha;
                }
                else {
                    lower = alpha;
                }

                // The search range has collapsed near zero, so further halving cannot help.
                if (upper < 0.01f) {
                    break;
                }
            }
            else {
                // While the target is still nearer, upper grows by 1 so the next pass bends
                // further.
                lower = upper;
                upper += 1f;
            }
        }

        // Adjust root rotation
        bones[0].rotation = Quaternion.AngleAxis(Vector3.Angle(effector.position - bones[0].position, target - bones[0].position), Vector3.Cross(effector.position - bones[0].position, target - bones[0].position)) * bones[0].rotation;
    }
}
