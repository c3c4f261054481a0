/*
 * Renders an arc of a torus as a 3D element. The constructor stores the ring geometry and material
 * and precomputes a rotation about Z to the segment's middle angle, plus its inverse. CreateModel
 * builds the mesh from the stored values with the same material on both faces. The transform
 * overrides append that rotation after the base centre transform and prepend its inverse before
 * the base back transform, so the two stay mirror images.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using C1.WPF.C1Chart;

internal class RingSegment3D : FrameworkElement3D
{
    private double _angle;
    private double _sweep;
    private Point3D _center;
    private RotateTransform3D _rotate;
    private RotateTransform3D _rotateBack;
    private double _radius = 1;
    private double _thickness = 1;

    /// <summary>
    /// Number of ring steps for a full 360° sweep; shorter sweeps get proportionally fewer.
    /// </summary>
    static private int _nMins = 60;

    public RingSegment3D(Point3D center, double radius, double thickness, double angle, double sweep, Material material)
    {
        _center = center;
        _radius = radius;
        _thickness = thickness;
        _angle = angle;
        _sweep = sweep;
        Material = material;

        // rotation towards the middle angle of the segment
        double midAngle = _angle + 0.5 * _sweep;
        // Example: angle 30 and sweep 60 give a middle angle of 60, so the forward rotation is
        // -60° about Z and the back rotation +60°.
        _rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -midAngle));
        _rotateBack = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), midAngle));
    }

    // rotate the segment around its center towards its middle angle
    protected override Transform3D TransformCenter(double x, double y, double z)
    {
        var group = new Transform3DGroup();
        group.Children.Add(base.TransformCenter(x, y, z));
        group.Children.Add(_rotate);
        return group;
    }

    // inverse transform on origin
    protected override Transform3D TransformCenterBack(double x, double y, double z)
    {
        // The order is reversed from TransformCenter so the composition undoes it.
        var group = new Transform3DGroup();
        group.Children.Add(_rotateBack);
        group.Children.Add(base.TransformCenterBack(x, y, z));
        return group;
    }

    protected override GeometryModel3D CreateModel()
    {
        var mesh = CreateRingMesh(_center, _radius, _thickness, _sweep, _angle);
        // BackMaterial makes faces visible from inside too, such as through the open segment ends.
        return new GeometryModel3D(mesh, Material) { BackMaterial = Material };
    }

    /// <summary>
    /// Builds a non-indexed torus segment: radius is the ring radius, thickness the tube radius,
    /// angle the start angle and sweep the span, both in degrees. Every triangle gets its own three
    /// positions and normals.
    /// </summary>
    public static MeshGeometry3D CreateRingMesh(Point3D center, double radius, double thickness, double sweep, double angle)
    {
        MeshGeometry3D mesh = new MeshGeometry3D();

        int nMins;
        // Example: a 90° sweep gives round(15) = 15 steps, i.e. 14 slices. A 3° sweep rounds 0.5
        // to 0 and is raised to 2, giving one slice.
        nMins = (int)Math.Round(Math.Abs(sweep) / 360 * _nMins);
        if (nMins < 2)
            nMins = 2;

        // Degrees per slice; 90° over 14 slices is about 6.43°.
        double h = sweep / (nMins - 1);
        int count, i, j;

        for (count = 0; count < nMins - 1; count++)
        {
            double b = (angle + h * count) * Math.PI / 180;
            double c = (angle + h * (count + 1)) * Math.PI / 180;

            // The tube is walked in 15° steps, giving 24 quads around its circumference.
            double k = 15;
            for (j = 0; j < 360; j += (int)k)
            {
                double a1 = j * Math.PI / 180;
                double b1 = (j + k) * Math.PI / 180;

                // a1 and b1 are angles around the tube cross-section; b and c are angles along the
                // ring at the slice's two ends.
                double x0 = center.X + (radius + thickness * Math.Cos(a1)) * Math.Cos(b);
                double y0 = center.Y + (radius + thickness * Math.Cos(a1)) * Math.Sin(b);
                double z0 = center.Z + thickness * Math.Sin(a1);

                double x1 = center.X + (radius + thickness * Math.Cos(b1)) * Math.Cos(b);
                double y1 = center.Y + (radius + thickness * Math.Cos(b1)) * Math.Sin(b);
                double z1 = center.Z + thickness * Math.Sin(b1);

                double x2 = center.X + (radius + thickness * Math.Cos(a1)) * Math.Cos(c);
                double y2 = center.Y + (radius + thickness * Math.Cos(a1)) * Math.Sin(c);
                double z2 = z0;

                double x3 = center.X + (radius + thickness * Math.Cos(b1)) * Math.Cos(c);
                double y3 = center.Y + (radius + thickness * Math.Cos(b1)) * Math.Sin(c);
                double z3 = z1;

                // Each quad is written as two triangles, (0,1,2) and (1,3,2), with repeated
                // positions.
                mesh.Positions.Add(new Point3D(x0, y0, z0));
                mesh.Positions.Add(new Point3D(x1, y1, z1));
                mesh.Positions.Add(new Point3D(x2, y2, z2));
                mesh.Positions.Add(new Point3D(x1, y1, z1));
                mesh.Positions.Add(new Point3D(x3, y3, z3));
                mesh.Positions.Add(new Point3D(x2, y2, z2));

                // n0 and n1 are the tube centres at the slice's two ends.
                Point3D n0 = new Point3D(center.X + radius * Math.Cos(b), center.Y + radius * Math.Sin(b), center.Z);
                Point3D n1 = new Point3D(center.X + radius * Math.Cos(c), center.Y + radius * Math.Sin(c), center.Z);

                // Negating the offset makes each normal point from the surface toward the tube
                // centre.
                mesh.Normals.Add(-Point3D.Subtract(new Point3D(x0, y0, z0), n0));
                mesh.Normals.Add(-Point3D.Subtract(new Point3D(x1, y1, z1), n0));
                mesh.Normals.Add(-Point3D.Subtract(new Point3D(x2, y2, z2), n1));
                mesh.Normals.Add(-Point3D.Subtract(new Point3D(x1, y1, z1), n0));
                mesh.Normals.Add(-Point3D.Subtract(new Point3D(x3, y3, z3), n1));
                mesh.Normals.Add(-Point3D.Subtract(new Point3D(x2, y2, z2), n1));

                //add bottom
                if (count == 0)
                {
                    // Start cap: a fan of triangles from each tube edge to the tube centre, added
                    // only for the first slice.
                    Point3D p0 = new Point3D(x0, y0, z0);
                    Point3D p1 = new Point3D(x1, y1, z1);
                    mesh.Positions.Add(p0);
                    mesh.Positions.Add(p1);
                    mesh.Positions.Add(n0);
                    Vector3D normal = Vector3D.CrossProduct(p0 - n0, p1 - n0);
                    mesh.Normals.Add(normal);
                    mesh.Normals.Add(normal);
                    mesh.Normals.Add(normal);
                }

                //add top
                if (count == nMins - 2)
                {
                    // End cap, built the same way at the last slice.
                    Point3D p0 = new Point3D(x2, y2, z2);
                    Point3D p1 = new Point3D(x3, y3, z3);
                    mesh.Positions.Add(p0);
                    mesh.Positions.Add(p1);
                    mesh.Positions.Add(n1);

                    Vector3D normal = Vector3D.CrossProduct(p0 - n1, p1 - n1);
                    mesh.Normals.Add(normal);
                    mesh.Normals.Add(normal);
                    mesh.Normals.Add(normal);
                }
            }
        }
        // Indices run 0..n-1 because positions were written triangle by triangle; one slice yields
        // 24·6 + 2·24·3 = 288 positions.
        int count1 = mesh.Positions.Count;

        for (i = 0; i < count1; i++)
            mesh.TriangleIndices.Add(i);

        return mesh;
    }
}
