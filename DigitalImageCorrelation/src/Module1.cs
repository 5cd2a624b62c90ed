internal unsafe partial class Module1 {
    
    /// <summary>
    /// Reinterprets the fail_fast pointer as a std::runtime_error pointer and passes it to cin;
    /// nothing else is read or written here.
    /// </summary>
    internal static void bsv(gsl.fail_fast* a) {
        cin(((std.runtime_error*)(a)));
    }

    /// <summary>
    /// Caller supplies the storage in a; cil fills it from the two float coordinates, and the same
    /// pointer is returned so the call can be used inline as an argument. The other ToNative
    /// overloads that take a destination pointer follow this pattern.
    /// </summary>
    internal static cv.bu* ToNative(cv.bu* a, System.Drawing.PointF src) {
        cil(a, src.X, src.Y);
        return a;
    }

    /// <summary>
    /// Same fill-and-return pattern as the PointF overload, but with the integer X and Y of a
    /// System.Drawing.Point.
    /// </summary>
    internal static cv.bp* ToNative(cv.bp* a, System.Drawing.Point src) {
        cim(a, src.X, src.Y);
        return a;
    }

    /// <summary>
    /// Treats the sink as the handle holder cx, so btj frees the GCHandle kept in its first 8 bytes
    /// and zeroes that slot.
    /// </summary>
    internal static void bsz(detail.TextWriterSink* a) {
        btj(((cx*)(a)));
    }

    /// <summary>
    /// Reader-side counterpart of bsz: the source is treated as cy, and btk frees the handle in its
    /// first 8 bytes.
    /// </summary>
    internal static void btb(detail.TextReaderSource* a) {
        btk(((cy*)(a)));
    }

    /// <summary>
    /// Runs the cleanup in cie first, then releases the memory only when bit 0 of A_0 is set. For
    /// example, A_0 = 1 cleans up and deletes, while A_0 = 0 or 2 only cleans up and leaves the
    /// storage for its owner. The pointer is returned either way, so after a delete the caller must
    /// not dereference it. The other void* methods with a uint flag follow this pattern.
    /// </summary>
    internal static void* btc(DigitalImageCorrelation_native.DicImage* a, uint A_0) {
        cie(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void btd(cv.ci* a) {
        cio(((cv.Mat*)(a)));
    }

    internal static void bte(boost.cj* a) {
        cgw(((boost.optional_detail.dg*)(a)));
    }

    /// <summary>
    /// Stores the value returned by chu(_size) as a 64-bit pointer in the first field of a. bth,
    /// bti and btg read that same field.
    /// </summary>
    internal static msclr.interop.details.co* btf(msclr.interop.details.co* a, ulong _size) {
        *((long*)(a)) = ((long)(chu(_size)));
        return a;
    }

    /// <summary>
    /// Passes the pointer stored by btf to cip. If bti ran first, the field is 0 and cip receives
    /// 0.
    /// </summary>
    internal static void btg(msclr.interop.details.co* a) {
        cip(*((long*)(a)));
    }

    /// <summary>
    /// Returns the stored pointer without changing the field, so a still refers to it and a later
    /// btg still receives it.
    /// </summary>
    internal static sbyte* bth(msclr.interop.details.co* a) {
        return ((sbyte*)(*((long*)(a))));
    }

    /// <summary>
    /// Returns the stored pointer and clears the field, so a no longer refers to it. A later btg on
    /// a then receives 0 instead of this pointer, and the returned pointer is the caller's to
    /// handle.
    /// </summary>
    internal static sbyte* bti(msclr.interop.details.co* a) {
        long old = *((long*)(a));
        *((long*)(a)) = 0;
        return ((sbyte*)(old));
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static void btj(cx* a) {
        // The first 8 bytes of a hold a GCHandle as a raw integer. It is converted back to a
        // handle and freed, and the slot is then set to 0 so the holder no longer refers to the
        // freed handle.
        System.IntPtr intermediate = new System.IntPtr(*((long*)(a)));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle)(intermediate));
        handle.Free();
        *((long*)(a)) = 0;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical()]
    internal static void btk(cy* a) {
        // Same steps as btj, applied to the reader-side holder cy.
        System.IntPtr intermediate = new System.IntPtr(*((long*)(a)));
        System.Runtime.InteropServices.GCHandle handle = ((System.Runtime.InteropServices.GCHandle)(intermediate));
        handle.Free();
        *((long*)(a)) = 0;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static detail.TextWriterSink* bto(detail.TextWriterSink* a, detail.TextWriterSink* A_0) {
        // Copies the handle slot from A_0 into a through btx. Afterwards a owns a separate
        // GCHandle to the same managed object, and each of the two must be freed on its own.
        btx(((cx*)(a)), ((cx*)(A_0)));
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static detail.TextReaderSource* btp(detail.TextReaderSource* a, detail.TextReaderSource* A_0) {
        // Reader-side copy: delegates to bty, so a receives its own new handle to the object held
        // by A_0.
        bty(((cy*)(a)), ((cy*)(A_0)));
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static cx* btx(cx* a, cx* r) {
        
        // Reads the handle that r stores in its first 8 bytes.
        System.IntPtr ptr = ((System.IntPtr)(new System.IntPtr(*((long*)(r)))));
        System.IntPtr handle;
        
        System.Runtime.InteropServices.GCHandle gcHandle = ((System.Runtime.InteropServices.GCHandle)(ptr));
        // Allocates a new handle to the same target instead of copying r's handle value. Freeing
        // one holder through btj therefore leaves the other holder valid. Any handle already in a
        // is overwritten by the next step without being freed.
        handle = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(gcHandle.Target)));
        *((long*)(a)) = ((long)(handle.ToPointer()));
        return a;
    }

    [System.Runtime.CompilerServices.SpecialName()]
    internal static cy* bty(cy* a, cy* r) {
        
        // Same as btx for the reader-side holder: a new GCHandle to r's target is allocated and
        // its value is written into a.
        System.IntPtr ptr = ((System.IntPtr)(new System.IntPtr(*((long*)(r)))));
        System.IntPtr handle;
        
        System.Runtime.InteropServices.GCHandle gcHandle = ((System.Runtime.InteropServices.GCHandle)(ptr));
        handle = ((System.IntPtr)(System.Runtime.InteropServices.GCHandle.Alloc(gcHandle.Target)));
        *((long*)(a)) = ((long)(handle.ToPointer()));
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.iostreams.detail.eb* btz(boost.iostreams.detail.eb* a, boost.iostreams.detail.eb* A_0) {
        // Reuses the writer-side copy btx on this type, which is treated as laid out with the
        // handle in its first 8 bytes.
        btx(((cx*)(a)), ((cx*)(A_0)));
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.iostreams.detail.ec* bua(boost.iostreams.detail.ec* a, boost.iostreams.detail.ec* A_0) {
        // Reuses the reader-side copy bty, which gives a a second handle to the same object as
        // A_0.
        bty(((cy*)(a)), ((cy*)(A_0)));
        return a;
    }

    internal static void* buc(std.dw* a, uint A_0) {
        // Cleanup through chh, then a conditional delete controlled by bit 0 of A_0, as in btc.
        chh(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static SharedCvTypes.Vec3I ToManaged(cv.eo* vec) {
        SharedCvTypes.Vec3I tmp;
        // Elements are fetched in the order 2, 1, 0, but the constructor receives the values at
        // indices 0, 1, 2 in that order. If the values at those indices are 4, 5 and 6, the result
        // is Vec3I(4, 5, 6).
        int* i = cjo(vec, 2);
        int* j = cjo(vec, 1);
        int* k = cjo(vec, 0);
        tmp = new SharedCvTypes.Vec3I(*k, *j, *i);
        return tmp;
    }

    internal static cv.eo* ToNative(cv.eo* a, SharedCvTypes.Vec3I vec) {
        // Writes A, B and C into a through cjn in that order, which matches the index order that
        // ToManaged reads back.
        cjn(a, vec.A, vec.B, vec.C);
        return a;
    }

    internal static void* bul(DigitalImageCorrelation_native.CancellationToken* a, uint A_0) {
        // Runs ckc on the native token, then deletes it only when bit 0 of A_0 is set.
        ckc(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void bum(std.kx* a) {
        // bum and bvk both pass the object to cjf as std.ld. bvk adds the conditional delete.
        cjf(((std.ld*)(a)));
    }

    internal static void bup(DigitalImageCorrelation_native.TriangulationParams* a) {
        // Reinterprets the params pointer as boost.kv and passes it to cir.
        cir(((boost.kv*)(a)));
    }

    internal static void buq(std.lf* a) {
        // buq and bur hand two different types to the same cjm cleanup by casting each one to
        // std.ly.
        cjm(((std.ly*)(a)));
    }

    internal static void bur(std.lg* a) {
        cjm(((std.ly*)(a)));
    }

    internal static SharedCvTypes.Vec3I[] bus(std.kw* from) {
        // The element count comes from cjb. A count of 0 yields an empty array rather than null.
        int count = ((int)(cjb(from)));
        SharedCvTypes.Vec3I[] to = new SharedCvTypes.Vec3I[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            // Each element is taken by its ulong index through cjs and converted by the Vec3I
            // ToManaged above, so the managed order matches the native index order.
            SharedCvTypes.Vec3I tmp = ToManaged(cjs(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static void bvg(boost.detail.mr.config.rand_stored_vertex* a) {
        // bvg and bvh share cjx through a cast to std.oc; bvi and bvj likewise share cjy through
        // std.oz.
        cjx(((std.oc*)(a)));
    }

    internal static void bvh(std.ob* a) {
        cjx(((std.oc*)(a)));
    }

    internal static void bvi(std.ox* a) {
        cjy(((std.oz*)(a)));
    }

    internal static void bvj(std.oy* a) {
        cjy(((std.oz*)(a)));
    }

    internal static void* bvk(std.kx* a, uint A_0) {
        cjf(((std.ld*)(a)));
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.detail.mr.config.stored_vertex* bvl(boost.detail.mr.config.stored_vertex* a, boost.detail.mr.config.stored_vertex* A_0) {
        // bvl and bvm copy A_0 into a by casting both vertex types to std.ob and calling cjz, then
        // return a.
        cjz(((std.ob*)(a)), ((std.ob*)(A_0)));
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.detail.mr.config.rand_stored_vertex* bvm(boost.detail.mr.config.rand_stored_vertex* a, boost.detail.mr.config.rand_stored_vertex* A_0) {
        cjz(((std.ob*)(a)), ((std.ob*)(A_0)));
        return a;
    }

    internal static void bwb(object obj, string paramName) {
        // Throws ArgumentNullException carrying paramName when obj is null, and does nothing
        // otherwise.
        if ((obj == null)) {
            throw new System.ArgumentNullException(paramName);
        }
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ToNative([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool from) {
        return from;
    }

    internal static cv.el* ToNative(cv.el* a, SharedCvTypes.PointD src) {
        // Fills the caller's storage with the double X and Y of a PointD, then returns it.
        cku(a, src.X, src.Y);
        return a;
    }

    internal static SharedCvTypes.Transformation ToManaged(utils_opencv.Transformation* t) {
        // The local names do not match the positions read, so go by the clm arguments. Entries
        // (0,0) through (2,1) are read, and the constructor receives them in row-major order.
        // Entry (2,2) is never read, so the result holds eight values.
        double* t_22 = clm(t, 2, 1);
        double* t_33 = clm(t, 2, 0);
        double* t_31 = clm(t, 1, 2);
        double* t_32 = clm(t, 1, 1);
        double* t_11 = clm(t, 1, 0);
        double* t_13 = clm(t, 0, 2);
        double* t_12 = clm(t, 0, 1);
        double* t_21 = clm(t, 0, 0);
        return new SharedCvTypes.Transformation(*t_21, *t_12, *t_13, *t_11, *t_32, *t_31, *t_33, *t_22);
    }

    internal static void bwr([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool condition, string msg) {
        // Throws ArgumentException with msg when condition is false, and returns quietly when it
        // is true.
        if ((condition == false)) {
            throw new System.ArgumentException(msg);
        }
    }

    internal static void bws<T>(System.Collections.Generic.ICollection<T> items, string paramName) where T : class {
        // A null collection throws ArgumentNullException. An empty collection passes.
        if ((items == null)) {
            throw new System.ArgumentNullException(paramName);
        }
        System.Collections.Generic.IEnumerator<T> enumerator = items.GetEnumerator();
        try {
            while (enumerator.MoveNext()) {
                T item = enumerator.Current;
                // The first null item throws ArgumentException with paramName and stops the scan;
                // items after it are not visited.
                if ((item == null)) {
                    throw new System.ArgumentException("Collection items cannot be null.", paramName);
                }
            }
        }
        finally {
            // The finally block disposes the enumerator even when a null item throws.
            if ((enumerator != null)) {
                enumerator.Dispose();
            }
        }
    }

    internal static int ToManaged(int from) {
        return from;
    }

    internal static cv.en* ToNative(cv.en* a, SharedCvTypes.PointD3D src) {
        // The three doubles of a PointD3D go into the destination in X, Y, Z order.
        cpb(a, src.X, src.Y, src.Z);
        return a;
    }

    internal static cv.bv* ToNative(cv.bv* a, SharedCvTypes.Point3F src) {
        // Point3F uses its own fill method cpd. The pattern is unchanged: fill a, then return it.
        cpd(a, src.X, src.Y, src.Z);
        return a;
    }

    internal static cv.er* ToNative(cv.er* a, SharedCvTypes.Vec3D vec) {
        // Vec3D components are written in X, Y, Z order through cpe.
        cpe(a, vec.X, vec.Y, vec.Z);
        return a;
    }

    internal static utils_opencv.bz* ToNative(utils_opencv.bz* a, SharedCvTypes.Size3F size) {
        // Width, Height and Depth are passed in that order to cbk.
        cbk(a, size.Width, size.Height, size.Depth);
        return a;
    }

    internal static cv.bn* ToNative(cv.bn* a, System.Drawing.Size src) {
        cra(a, src.Width, src.Height);
        return a;
    }

    internal static cv.eu* ToNative(cv.eu* a, System.Drawing.RectangleF src) {
        // The rectangle is passed as origin X, Y followed by Width and Height, not as two corners.
        cpf(a, src.X, src.Y, src.Width, src.Height);
        return a;
    }

    internal static DigitalImageCorrelation_native.CancellationToken* ToNative(DigitalImageCorrelation.CancellationToken token) {
        // A null managed token becomes a null native pointer, so native code receives no token
        // rather than an exception being thrown here.
        if ((token == null)) {
            return ((DigitalImageCorrelation_native.CancellationToken*)(0));
        }
        else {
            return token.GetNative();
        }
    }

    internal static DigitalImageCorrelation_native.TensileTestingTracker.Params* bwu(DigitalImageCorrelation_native.TensileTestingTracker.Params* a) {
        *((double*)(a)) = 0.7;
        return a;
    }

    internal static void bwv(DigitalImageCorrelation_native.TensileTrackingOptions* a) {
        // Treats the tracking options as CorrelationOptions2D and passes them to cmv.
        cmv(((DigitalImageCorrelation_native.CorrelationOptions2D*)(a)));
    }

    internal static DigitalImageCorrelation.ComputedPoint ToManaged(DigitalImageCorrelation_native.ComputedPoint* src) {
        // Wraps the native point in a new managed ComputedPoint.
        return new DigitalImageCorrelation.ComputedPoint(src);
    }

    /// <summary>Convert a CameraCalibration.CameraMatrix (managed) into a cv::Matx33d (native)</summary>
    internal static cv.ek* ToNative(cv.ek* a, CameraCalibration_NET.CameraMatrix @managed) {
        // Builds the row-major intrinsic matrix [fx 0 cx; 0 fy cy; 0 0 1] with zero skew. For
        // example, with fx = 800 and cx = 320 the first row is 800, 0, 320.
        cpa(a, @managed.FocalLengthX, 0, @managed.CenterX, 0, @managed.FocalLengthY, @managed.CenterY, 0, 0, 1);
        return a;
    }

    /// <summary>Convert a CameraCalibration.RadialDistortionCoefficients (managed) into a cv::Vec5d (native)</summary>
    internal static cv.sn* ToNative(cv.sn* a, CameraCalibration_NET.RadialDistortionCoefficients @managed) {
        // OpenCV orders distortion as k1, k2, p1, p2, k3. The two tangential terms p1 and p2 are
        // written as 0, so only radial distortion is carried over.
        cpg(a, @managed.K1, @managed.K2, 0, 0, @managed.K3);
        return a;
    }

    internal static void bxd(std.sx* a) {
        coc(((std.tt*)(a)));
    }

    internal static void bxe(std.sy* a) {
        coj(((std.tv*)(a)));
    }

    internal static void* bxf(DigitalImageCorrelation_native.SequenceCorrelator3D* a, uint A_0) {
        // Cleanup runs through bxg before the optional delete selected by bit 0 of A_0.
        bxg(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void bxh(CameraCalibration.StereoCameraTriangulator* a) {
        // Casts the triangulator to CalibrationInfo and hands it to cbc.
        cbc(((CameraCalibration.CalibrationInfo*)(a)));
    }

    internal static void bxk(std.tb* a) {
        // Each of the following small methods casts its argument to another type and calls one
        // helper. bxm and bxp share cox, bxn and bxq share coy, and bxo and bxr share coz.
        coa(((std.tr*)(a)));
    }

    internal static void bxl(boost.tc* a) {
        cow(((boost.optional_detail.ua*)(a)));
    }

    internal static void bxm(std.ub* a) {
        cox(((std.vr*)(a)));
    }

    internal static void bxn(std.uc* a) {
        coy(((std.vt*)(a)));
    }

    internal static void bxo(std.ud* a) {
        coz(((std.vx*)(a)));
    }

    internal static void bxp(std.ue* a) {
        cox(((std.vr*)(a)));
    }

    internal static void bxq(std.uf* a) {
        coy(((std.vt*)(a)));
    }

    internal static void bxr(std.ug* a) {
        coz(((std.vx*)(a)));
    }

    internal static System.Nullable<SharedCvTypes.PointD>[] bxt(std.sw* from) {
        // Builds one nullable PointD for every native element, with bye doing the per-element
        // conversion. The array length therefore always equals the native count.
        int count = ((int)(cng(from)));
        System.Nullable<SharedCvTypes.PointD>[] to = new System.Nullable<SharedCvTypes.PointD>[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            System.Nullable<SharedCvTypes.PointD> tmp = bye(cnh(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static SharedCvTypes.Transformation[] bxw(std.st* from) {
        // Both bxw and egy size the array from cpm. They differ in the element accessor (ehc here,
        // cnk in egy) and in the converter (byf here, eha in egy). Null entries are kept where an
        // element converts to null.
        int count = ((int)(cpm(from)));
        SharedCvTypes.Transformation[] to = new SharedCvTypes.Transformation[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            to[i] = byf(ehc(from, i_Native));
        }
        return to;
    }

    internal static DigitalImageCorrelation.ComputedPoint[] bxx(std.ss* from) {
        // bxx and egz both size the array from cpn. bxx reads elements through cpo and egz through
        // ehf, and each element is wrapped in a new ComputedPoint.
        int count = ((int)(cpn(from)));
        DigitalImageCorrelation.ComputedPoint[] to = new DigitalImageCorrelation.ComputedPoint[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            DigitalImageCorrelation.ComputedPoint tmp = new DigitalImageCorrelation.ComputedPoint(cpo(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static SharedCvTypes.Transformation[] egy(std.st* from) {
        int count = ((int)(cpm(from)));
        SharedCvTypes.Transformation[] to = new SharedCvTypes.Transformation[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            to[i] = eha(cnk(from, i_Native));
        }
        return to;
    }

    internal static DigitalImageCorrelation.ComputedPoint[] egz(std.ss* from) {
        int count = ((int)(cpn(from)));
        DigitalImageCorrelation.ComputedPoint[] to = new DigitalImageCorrelation.ComputedPoint[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            DigitalImageCorrelation.ComputedPoint tmp = new DigitalImageCorrelation.ComputedPoint(ehf(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static System.Nullable<SharedCvTypes.PointD3D>[] bxz(std.ty* from) {
        // The count comes from cpx. Each element is converted by egx into a nullable PointD3D at
        // the same index.
        int count = ((int)(cpx(from)));
        System.Nullable<SharedCvTypes.PointD3D>[] to = new System.Nullable<SharedCvTypes.PointD3D>[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            System.Nullable<SharedCvTypes.PointD3D> tmp = egx(cpy(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static System.Nullable<int> byb(boost.tc* from) {
        // When cqa reports a value, it is read through cpz. Otherwise an empty Nullable<int> is
        // returned.
        if (cqa(from)) {
            return ((System.Nullable<int>)(*cpz(from)));
        }
        return new System.Nullable<int>();
    }

    internal static SharedCvTypes.Transformation byf(boost.sp* from) {
        // cnl decides whether a value is present. If it is, the value fetched by ehg is converted
        // by the matrix ToManaged above; if not, null is returned.
        if (cnl(from)) {
            return ToManaged(ehg(from));
        }
        else {
            return null;
        }
    }

    internal static SharedCvTypes.Transformation eha(boost.sp* from) {
        // Same presence test as byf, but the value is fetched with cqb instead of ehg.
        if (cnl(from)) {
            return ToManaged(cqb(from));
        }
        else {
            return null;
        }
    }

    internal static void* byj(boost.sm* a, uint A_0) {
        // Runs cmy, then deletes only when bit 0 of A_0 is set.
        cmy(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void* byk(boost.sp* a, uint A_0) {
        // Runs cnb, then deletes only when bit 0 of A_0 is set.
        cnb(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void* bym(boost.sv* a, uint A_0) {
        cdi(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static double ToNative(double from) {
        return from;
    }

    internal static double ToManaged(double from) {
        return from;
    }

    internal static void* byt(DigitalImageCorrelation_native.SurfaceDeformation* a, uint A_0) {
        // The deformation is cleaned up as a utils_opencv.Transformation through ckn. byu does the
        // same cleanup without any delete.
        ckn(((utils_opencv.Transformation*)(a)));
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void byu(DigitalImageCorrelation_native.SurfaceDeformation* a) {
        ckn(((utils_opencv.Transformation*)(a)));
    }

    internal static DigitalImageCorrelation_native.DeformationComputationParams* byv(DigitalImageCorrelation_native.DeformationComputationParams* a) {
        *((double*)(a)) = 0;
        return a;
    }

    internal static DigitalImageCorrelation.XYDeformation ToManaged(std.zt* native) {
        // crg decides presence. An absent value becomes null; a present one is wrapped around the
        // pointer returned by crh.
        if ((crg(native) == false)) {
            return null;
        }
        DigitalImageCorrelation.XYDeformation tmp = new DigitalImageCorrelation.XYDeformation(crh(native));
        return tmp;
    }

    internal static DigitalImageCorrelation.SurfaceDeformation ToManaged(std.zu* native) {
        // Surface counterpart: crj decides presence and crk supplies the pointer to wrap.
        if ((crj(native) == false)) {
            return null;
        }
        DigitalImageCorrelation.SurfaceDeformation tmp = new DigitalImageCorrelation.SurfaceDeformation(crk(native));
        return tmp;
    }

    internal static void* byx(std.zs* a, uint A_0) {
        // Runs crl, then deletes only when bit 0 of A_0 is set.
        crl(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static DigitalImageCorrelation.XYDeformation[] bzb(std.aaa* from) {
        int count = ((int)(csn(from)));
        DigitalImageCorrelation.XYDeformation[] to = new DigitalImageCorrelation.XYDeformation[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            // Repeats the single-value XYDeformation conversion for each element. Absent entries
            // stay null at their index, so positions line up with the native sequence.
            std.zt* tmp = cso(from, i_Native);
            DigitalImageCorrelation.XYDeformation tmp_22;
            if ((crg(tmp) == false)) {
                tmp_22 = null;
            }
            else {
                tmp_22 = new DigitalImageCorrelation.XYDeformation(crh(tmp));
            }
            to[i] = tmp_22;
        }
        return to;
    }

    internal static DigitalImageCorrelation.SurfaceDeformation[] bzc(std.aab* from) {
        int count = ((int)(csp(from)));
        DigitalImageCorrelation.SurfaceDeformation[] to = new DigitalImageCorrelation.SurfaceDeformation[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            // Same per-element pattern as bzb, using crj and crk for surface deformations.
            std.zu* tmp = csq(from, i_Native);
            DigitalImageCorrelation.SurfaceDeformation tmp_22;
            if ((crj(tmp) == false)) {
                tmp_22 = null;
            }
            else {
                tmp_22 = new DigitalImageCorrelation.SurfaceDeformation(crk(tmp));
            }
            to[i] = tmp_22;
        }
        return to;
    }

    internal static System.Nullable<double>[] bze(std.zw* from) {
        // The length is taken from crx, and each optional double is converted by bzh at the same
        // index.
        int count = ((int)(crx(from)));
        System.Nullable<double>[] to = new System.Nullable<double>[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            System.Nullable<double> tmp = bzh(csk(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static void bzf(boost.aay* a) {
        csr(((boost.optional_detail.abh*)(a)));
    }

    internal static System.Nullable<double> bzh(boost.aay* from) {
        // Dereferences cst only after csu returns true. Otherwise an empty Nullable<double> is
        // returned.
        if ((csu(from) == true)) {
            double valueNative = *cst(from);
            return new System.Nullable<double>(valueNative);
        }
        return new System.Nullable<double>();
    }

    internal static void bzj(std.abl* a) {
        // Passes the object to csv, treated as std::_Ref_count_base.
        csv(((std._Ref_count_base*)(a)));
    }

    internal static void* bzk(boost.aay* a, uint A_0) {
        // Runs csr, then deletes only when bit 0 of A_0 is set.
        csr(((boost.optional_detail.abh*)(a)));
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void* bzl(std.zt* a, uint A_0) {
        // bzl and bzm clean up through crf and cri respectively, each followed by the conditional
        // delete.
        crf(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void* bzm(std.zu* a, uint A_0) {
        cri(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static boost.none_t* bzt(boost.none_t* a, boost.none_t.init_tag A_0) {
        // bzt, bzu and bzv ignore their tag argument and return a unchanged; no memory is written.
        return a;
    }

    internal static boost.optional_ns.in_place_init_t* bzu(boost.optional_ns.in_place_init_t* a, boost.optional_ns.in_place_init_t.init_tag A_0) {
        return a;
    }

    internal static boost.optional_ns.in_place_init_if_t* bzv(boost.optional_ns.in_place_init_if_t* a, boost.optional_ns.in_place_init_if_t.init_tag A_0) {
        return a;
    }

    internal static utils_opencv.Serializable* cao(utils_opencv.Serializable* a, utils_opencv.Serializable* A_0) {
        // Returns a without copying anything from A_0.
        return a;
    }

    internal static void* cbd(std.acb* a, uint A_0) {
        // Runs cum, then deletes only when bit 0 of A_0 is set.
        cum(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    /// <summary>
    /// Sets the stored container pointer to 0.
    /// </summary>
    internal static boost.exception_detail.ck* cbf(boost.exception_detail.ck* a) {
        *((long*)(a)) = 0;
        return a;
    }

    internal static boost.exception_detail.ck* cbh(boost.exception_detail.ck* a, boost.exception_detail.ck* x) {
        // Passes the raw pointer stored in x to cbl together with a.
        cbl(a, *((long*)(x)));
        return a;
    }

    internal static boost.exception_detail.error_info_container* cbi(boost.exception_detail.ck* a) {
        // Returns the stored value, reinterpreted as an error_info_container pointer, without
        // changing it.
        return ((boost.exception_detail.error_info_container*)(*((long*)(a))));
    }

    internal static utils_opencv.cq* cbj(utils_opencv.cq* a) {
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.boolean_archetype* ccl(boost.boolean_archetype* a, boost.boolean_archetype* A_0) {
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.dummy_property_map* ccm(boost.dummy_property_map* a, boost.dummy_property_map* x) {
        *((int*)(a)) = *((int*)(x));
        return a;
    }

    internal static void ccs(boost.bad_weak_ptr* a) {
        ckg(((std.exception*)(a)));
    }

    /// <summary>
    /// Sets the first byte of the guard to 1.
    /// </summary>
    internal static void ccx(boost.multi_index.detail.scope_guard_impl_base* a) {
        *((sbyte*)(a)) = 1;
    }
    
    /// <summary>
    /// Moves the byte from other into a, then sets other's byte to 1. That is the same value ccx
    /// writes, so the source ends in the state ccx produces.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.multi_index.detail.scope_guard_impl_base* ccy(boost.multi_index.detail.scope_guard_impl_base* a, boost.multi_index.detail.scope_guard_impl_base* other) {
        *((byte*)(a)) = *((byte*)(other));
        *((sbyte*)(other)) = 1;
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.serialization.version_type* ccz(boost.serialization.version_type* a, boost.serialization.version_type* t_) {
        *((int*)(a)) = *((int*)(t_));
        return a;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    internal static boost.serialization.collection_size_type* cda(boost.serialization.collection_size_type* a, boost.serialization.collection_size_type* t_) {
        *((long*)(a)) = *((long*)(t_));
        return a;
    }

    internal static void cdb(utils_opencv.ScenePointMapper* a) {
        // Does nothing; cdj is likewise empty.
        return;
    }

    internal static void* cdg(utils_opencv.ImagePointMapper* a, uint A_0) {
        // Unlike the other flag methods, no cleanup call runs here. Only the delete happens, and
        // only when bit 0 of A_0 is set.
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void cdi(boost.sv* a) {
        cvg(((boost.optional_detail.td*)(a)));
    }

    internal static void cdj(utils_opencv.ImagePointMapper* a) {
        return;
    }

    internal static void* cdk(DigitalImageCorrelation_native.WidthDetector* a, uint A_0) {
        // Runs cdl, then deletes only when bit 0 of A_0 is set.
        cdl(a);
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static DigitalImageCorrelation.Width ToManaged(DigitalImageCorrelation_native.Width* w) {
        // Wraps the native width in a new managed Width.
        DigitalImageCorrelation.Width tmp = new DigitalImageCorrelation.Width(w);
        return tmp;
    }

    internal static System.Nullable<DigitalImageCorrelation.Width>[] cdm(std.adj* from) {
        // The length comes from cvx, and cdp converts each optional element. Missing widths become
        // empty nullables at their own index.
        int count = ((int)(cvx(from)));
        System.Nullable<DigitalImageCorrelation.Width>[] to = new System.Nullable<DigitalImageCorrelation.Width>[count];
        for (int i = 0; (i < count); i = (i + 1)) {
            ulong i_Native = ((ulong)(i));
            System.Nullable<DigitalImageCorrelation.Width> tmp = cdp(cvy(from, i_Native));
            to[i] = tmp;
        }
        return to;
    }

    internal static System.Nullable<DigitalImageCorrelation.Width> cdp(boost.ado* from) {
        // cwa decides presence. When a value is present, the Width is built from the pointer
        // returned by cvz.
        if (cwa(from)) {
            DigitalImageCorrelation_native.Width* tmp_2 = cvz(from);
            DigitalImageCorrelation.Width tmp;
            tmp = new DigitalImageCorrelation.Width(tmp_2);
            return ((System.Nullable<DigitalImageCorrelation.Width>)(tmp));
        }
        return new System.Nullable<DigitalImageCorrelation.Width>();
    }

    internal static void* cdr(boost.ado* a, uint A_0) {
        // cdr and cdt both clean up through cwc. cdr additionally deletes when bit 0 of A_0 is
        // set.
        cwc(((boost.optional_detail.adv*)(a)));
        if (((A_0 & 1) != 0u)) {
            delete(((void*)(a)));
        }
        return ((void*)(a));
    }

    internal static void cdt(boost.ado* a) {
        cwc(((boost.optional_detail.adv*)(a)));
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool cek() {
        // True for any reason value except the sentinel uint.MaxValue.
        return (__native_dllmain_reason != uint.MaxValue);
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool cel() {
        // cel checks for 1 and cem for 0, the DLL_PROCESS_ATTACH and DLL_PROCESS_DETACH values of
        // DllMain.
        return (__native_dllmain_reason == 1);
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool cem() {
        return (__native_dllmain_reason == 0);
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool cen() {
        // cen is true when the reason is uint.MaxValue, or when it is any value other than 1 or 0.
        // For example, a reason of 2 gives true, 1 gives false and 0 gives false.
        if (((__native_dllmain_reason != uint.MaxValue) 
                    == false)) {
            return true;
        }
        else {
            return (((__native_dllmain_reason == 1) 
                        == false) 
                        && ((__native_dllmain_reason == 0) 
                        == false));
        }
    }

    internal static void ceo(System.Exception innerException, System.Exception nestedException) {
        // ceo always throws. It carries both the primary and the later exception so neither is
        // lost.
        throw new d.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module " +
                "to fail to load.\n", innerException, nestedException);
    }

    internal static void cep(string errorMessage) {
        // Both cep overloads always throw ModuleLoadException. The second one also keeps the inner
        // exception.
        throw new d.ModuleLoadException(errorMessage);
    }

    internal static void cep(string errorMessage, System.Exception innerException) {
        throw new d.ModuleLoadException(errorMessage, innerException);
    }

    internal static void ceq(System.EventHandler handler) {
        // Registers the handler with ModuleUninitializer.
        d.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [System.Security.SecuritySafeCritical()]
    internal static unsafe int ceu(void* cookie) {
        // The cookie is ignored, and the method always returns 0.
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [System.Security.SecuritySafeCritical()]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool cex() {
        // True when cev() holds and boz is false, or when cew() holds, bpc is false and the native
        // startup state is 0. After cfp has run with bpl set, boz and bpc are false and the state
        // is 0, so the result reduces to cev() || cew().
        return ((cev() && (boz == false)) 
                    || (cew() 
                    && (bpc == false) 
                    && ((int)__native_startup_state == 0)));
    }

    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool cey() {
        // Returns the current bpb flag unchanged.
        return bpb;
    }

    internal static void cfa() {
        // cfa and cfb reset box and bov to 0, and cfc clears bom.
        box = 0;
    }

    internal static void cfb() {
        bov = 0;
    }

    internal static void cfc() {
        bom = false;
    }

    internal static void cfd() {
        // cfd, cfe, cff and cfg each reset one progress field (bok, bos, bpa, bop) to
        // Progress.State.None.
        bok = d.Progress.State.None;
    }

    internal static void cfe() {
        bos = d.Progress.State.None;
    }

    internal static void cff() {
        bpa = d.Progress.State.None;
    }

    internal static void cfg() {
        bop = d.Progress.State.None;
    }

    [System.Security.SecurityCritical()]
    internal static void cfi(d.LanguageSupport* a) {
        // cfy receives the failure message before cez is called.
        cfy(((aku*)(a)), "The C++ module failed to load while attempting to initialize the default appdomain" +
                ".\n");
        cez();
    }

    [System.Security.SecurityCritical()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void cfm(d.LanguageSupport* a) {
        // Hands cfy its message first, then registers cfr to run when the module uninitializes.
        cfy(((aku*)(a)), "The C++ module failed to load during registration for the unload events.\n");
        ceq(new System.EventHandler(cfr));
    }

    [System.Security.SecurityCritical()]
    internal static void cfo() {
        // Only calls _app_exit_callback.
        _app_exit_callback();
    }

    [System.Security.SecurityCritical()]
    internal static unsafe int cfp(void* cookie) {
        // The exit callback runs before any flag is cleared.
        _exit_callback();
        boz = false;
        // The C runtime is shut down through _cexit only when bpl is set. bpl is then cleared and
        // the startup state reset to 0, so a second call skips _cexit.
        if ((bpl == true)) {
            _cexit();
            __native_startup_state = ((__enative_startup_state)(0));
            bpl = false;
        }
        // bpc is cleared whether or not bpl was set, and the method always returns 0.
        bpc = false;
        return 0;
    }
}
