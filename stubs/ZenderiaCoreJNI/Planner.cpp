// Stand-in for the native core library ZenderiaCoreJNI: the planner, a plain in-memory plan model.
//
// Plan XML, the stand-in's own format (lengths in mm, x/y on the ground, z up, angles in radians):
// <plan unit="2" showMeasurements="1" showArea="1">          unit: 1 inch/feet, 2 mm, 3 cm
//   <node id="1" x="0" y="0"/>
//   <wall id="10" from="1" to="2" thickness="200" height="2500" side="2" locked="0"/>
//                       side: 0 left, 1 right, 2 middle; materials: leftCatalog|leftMaterial|leftRgb, right...
//   <floor id="20" nodes="1 2 3 4" ceiling="2500"/>         materials: catalog|material|rgb, scaleX, scaleY, rotation
//   <object id="30" item="zenderia_white:door" type="door" wall="10" along="2000" z="0" w="900" d="200" h="2100"/>
//   <object id="31" item="zenderia_white:chair" x="2000" y="2000" z="0" rot="0" w="500" d="500" h="900"
//           flipX="0" flipY="0" color="-1" locked="0"/>
//   <object id="32" configuration="1" x="6500" y="3700" rot="0"/>   configured object (configurations.xml)
//   <text id="40" x="2500" y="2000">Living room</text>
//   <measure id="50" x1="0" y1="-600" x2="5000" y2="-600"/>
//   <image id="60" url="file://{DATA}/images/sketch.png" x="0" y="0" z="0" w="2000" d="1500" h="0" rx="0" ry="0" rz="0"/>
//                       w/d/h: the image's scale x1000 (ImageView shows a pixel as 1 mm times it, then stores its size);
//                       y as the scripts store it, mirrored: y="2500" lies 2.5 m on the plan's -y side
// </plan>
// Ids are unique over the plan; an element without one gets the next free id. Doors and windows sit in
// `wall` (default: the nearest wall), `along` mm from its from-node (default: x/y projected onto it).
// {DATA} anywhere in the XML stands for the data folder. Floors run along the walls' centre lines.
#include "Core.h"
#include <algorithm>
#include <cfloat>
#include <cstdlib>
#include <cstring>
#include <sstream>

enum { NODE, WALL, OBJECT, FLOOR, TEXT, MEASURE, IMAGE }; // PlanElementType

struct Mat { uint8_t source = 0; std::string catalog, id; int rgb = -1; V2 scale{1, 1}; float rotation = 0; };

struct Elem
{
    int type = NODE, id = 0;
    void* ref = nullptr;
    bool dead = false, locked = false;
    V3 pos{};                                  // node, object, text, image
    Elem *from = nullptr, *to = nullptr;       // wall
    float thickness = 0, height = 0;
    int side = 2;
    Mat left, right, mat;                      // wall sides, floor
    std::vector<Elem*> ring;                   // floor
    float ceiling = 2500;
    std::string item, kind, conf, text;        // object (catalog id, type, configuration); text content / image url
    V3 dims{}, size{}, rot3{};                 // object; image
    float rot = 0, along = 0;
    bool flipX = false, flipY = false, configurable = false, announced = false;
    int color = -1, confId = -1;
    Elem* wall = nullptr;                      // door or window
    V2 p1{}, p2{};                             // measure
};

struct Plan
{
    void* ref = nullptr;
    std::vector<Elem*> elems;
    int nextId = 1, unit = 2;
    bool showMeasurements = true, showArea = true, settingsSent = false;
};

static Plan* plan = nullptr;
static Elem none;
static bool snapping = true;
static const float SNAP_MM = 250; // drawing snaps to nodes this close while snapping is on
static struct { Elem *start, *node, *wall; std::vector<Elem*> chain; bool newStart; } draw{};

static Elem& el(void* p) { return p ? *(Elem*)p : none; }
static int id(void* p) { return p ? ((Elem*)p)->id : 0; }
static V2 xy(const Elem* e) { return {e->pos.x, e->pos.y}; }
static V3 v3(V2 p, float z = 0) { return {p.x, p.y, z}; }

static std::vector<Elem*> live(int type)
{
    std::vector<Elem*> r;
    if (plan) for (Elem* e : plan->elems) if (!e->dead && e->type == type) r.push_back(e);
    return r;
}

static std::vector<Elem*> wallsAt(const Elem* n)
{
    std::vector<Elem*> r;
    for (Elem* w : live(WALL)) if (w->from == n || w->to == n) r.push_back(w);
    return r;
}

static bool has(const std::vector<Elem*>& v, const Elem* e) { return std::find(v.begin(), v.end(), e) != v.end(); }

static Elem* byId(int id)
{
    if (plan) for (Elem* e : plan->elems) if (!e->dead && e->id == id) return e;
    return nullptr;
}

void* planRefOf(const std::string& s)
{
    if (!plan) return nullptr;
    if (s == "plan") return plan->ref;
    Elem* e = byId(atoi(s.c_str()));
    return e ? e->ref : nullptr;
}

static Elem* add(int type, int id = 0)
{
    Elem* e = new Elem;
    e->type = type;
    e->id = id ? id : plan->nextId++;
    plan->elems.push_back(e);
    return e;
}

static void announce(Elem* e) { call("plan_element_added", (void*)e, e->type); }

// ---- wall geometry -----------------------------------------------------------------------------
static V2 dir(const Elem* w)
{
    V2 d = xy(w->to) - xy(w->from);
    float l = len(d);
    return l < 1e-3f ? V2{1, 0} : d * (1 / l);
}
static V2 leftOf(V2 d) { return {-d.y, d.x}; }

// Corner of wall w at its from- or to-node on side s (+1 left, -1 right of from->to); where exactly
// two walls meet, the corner is mitred with the other wall's face.
static V2 corner(const Elem* w, bool atTo, int s)
{
    if (!w->from) return {};
    Elem* node = atTo ? w->to : w->from;
    V2 d = dir(w), base = xy(node), u = atTo ? d * -1 : d;
    float h = w->thickness / 2;
    V2 c = base + leftOf(d) * (s * h);
    std::vector<Elem*> ws = wallsAt(node);
    if (ws.size() != 2 || h <= 0) return c;
    Elem* o = ws[0] == w ? ws[1] : ws[0];
    V2 e = o->from == node ? dir(o) : dir(o) * -1;
    float ho = o->thickness / 2, den = cross(u, e);
    int su = atTo ? -s : s; // +1: the face left of u, which meets the other wall's face right of e
    if (ho <= 0 || std::fabs(den) < 1e-3f) return c;
    V2 q = base + leftOf(e) * (-su * ho);
    V2 m = c + u * (cross(q - c, e) / den);
    return len(m - base) > 4 * std::max(h, ho) ? c : m;
}

static float wallLen(const Elem* w, int side)
{
    if (!w->from) return 0;
    if (side == 0) return len(corner(w, true, 1) - corner(w, false, 1));
    if (side == 1) return len(corner(w, true, -1) - corner(w, false, -1));
    return len(xy(w->to) - xy(w->from));
}

// Places a door or window on its wall: `along` from the from-node, turned like the wall.
static void place(Elem* o)
{
    Elem* w = o->wall;
    o->along = std::clamp(o->along, 0.f, wallLen(w, 2));
    V2 p = xy(w->from) + dir(w) * o->along;
    o->pos = v3(p, o->pos.z);
    o->rot = std::atan2(dir(w).y, dir(w).x);
}

static void attach(Elem* o)
{
    V2 p = xy(o);
    float best = FLT_MAX;
    for (Elem* w : o->wall ? std::vector<Elem*>{o->wall} : live(WALL))
    {
        float t = std::clamp(dot(p - xy(w->from), dir(w)), 0.f, wallLen(w, 2));
        float dist = len(xy(w->from) + dir(w) * t - p);
        if (dist < best) best = dist, o->wall = w, o->along = t;
    }
    if (o->wall) place(o);
}

static bool isWallItem(const std::string& kind) { return !strcasecmp(kind.c_str(), "door") || !strcasecmp(kind.c_str(), "window"); }

// ---- floors ------------------------------------------------------------------------------------
static std::vector<V2> ringPoints(const Elem* f)
{
    std::vector<V2> v;
    for (Elem* n : f->ring) v.push_back(xy(n));
    return v;
}

static float area2(const std::vector<V2>& v)
{
    float a = 0;
    for (size_t i = 0; i < v.size(); i++) a += cross(v[i], v[(i + 1) % v.size()]);
    return a;
}

// Ear clipping; triangles counter-clockwise, indices into the ring.
static std::vector<int32_t> triangulate(const std::vector<V2>& v)
{
    std::vector<int32_t> tri, idx;
    int n = (int)v.size();
    for (int i = 0; i < n; i++) idx.push_back(area2(v) >= 0 ? i : n - 1 - i);
    auto inside = [&](V2 p, V2 a, V2 b, V2 c) { return cross(b - a, p - a) >= 0 && cross(c - b, p - b) >= 0 && cross(a - c, p - c) >= 0; };
    while (idx.size() > 3)
    {
        size_t m = idx.size(), i = 0;
        for (; i < m; i++)
        {
            int a = idx[(i + m - 1) % m], b = idx[i], c = idx[(i + 1) % m];
            bool ear = cross(v[b] - v[a], v[c] - v[b]) > 0;
            for (int k : idx) if (ear && k != a && k != b && k != c && inside(v[k], v[a], v[b], v[c])) ear = false;
            if (ear) break;
        }
        if (i == m) return tri;
        tri.insert(tri.end(), {idx[(i + m - 1) % m], idx[i], idx[(i + 1) % m]});
        idx.erase(idx.begin() + i);
    }
    if (idx.size() == 3) tri.insert(tri.end(), idx.begin(), idx.end());
    return tri;
}

static bool ringHasEdge(const Elem* f, const Elem* a, const Elem* b)
{
    size_t n = f->ring.size();
    for (size_t i = 0; i < n; i++)
    {
        Elem *p = f->ring[i], *q = f->ring[(i + 1) % n];
        if ((p == a && q == b) || (p == b && q == a)) return true;
    }
    return false;
}

// ---- change notifications ----------------------------------------------------------------------
static void bounds(V3& o, V3& s)
{
    float x0 = FLT_MAX, y0 = FLT_MAX, x1 = -FLT_MAX, y1 = -FLT_MAX, z1 = 0;
    auto at = [&](V2 p) { x0 = std::min(x0, p.x), y0 = std::min(y0, p.y), x1 = std::max(x1, p.x), y1 = std::max(y1, p.y); };
    if (plan) for (Elem* e : plan->elems)
    {
        if (e->dead) continue;
        if (e->type == NODE || e->type == TEXT) at(xy(e));
        if (e->type == WALL)
        {
            for (int k = 0; k < 4; k++) at(corner(e, k & 1, k & 2 ? 1 : -1));
            z1 = std::max(z1, e->height);
        }
        if (e->type == OBJECT)
        {
            V2 ax{std::cos(e->rot), std::sin(e->rot)};
            for (int k = 0; k < 4; k++)
                at(xy(e) + ax * (e->dims.x / 2 * (k & 1 ? 1 : -1)) + leftOf(ax) * (e->dims.y / 2 * (k & 2 ? 1 : -1)));
            z1 = std::max(z1, e->pos.z + e->dims.z);
        }
        if (e->type == MEASURE) at(e->p1), at(e->p2);
        if (e->type == IMAGE) // the scripts store an image's y mirrored
            at(V2{e->pos.x, -e->pos.y} - V2{e->size.x / 2, e->size.y / 2}), at(V2{e->pos.x, -e->pos.y} + V2{e->size.x / 2, e->size.y / 2});
    }
    if (x0 > x1) x0 = y0 = -5000, x1 = y1 = 5000; // an empty plan shows 10 m square about the origin
    o = V3{x0, y0, 0};
    s = V3{x1 - x0, y1 - y0, z1};
}

static void sendBounds()
{
    if (!plan || !plan->ref) return;
    V3 o, s;
    bounds(o, s);
    call("plan_bounds_changed", plan->ref, o, s);
}

// plan_element_changed for each element once (plus plan_element_3d_mesh_changed for walls), then the bounds.
static void changed(const std::vector<Elem*>& list)
{
    std::vector<Elem*> done;
    for (Elem* e : list)
    {
        if (!e || e->dead || !e->ref || has(done, e)) continue;
        done.push_back(e);
        call("plan_element_changed", e->ref);
        if (e->type == WALL) call("plan_element_3d_mesh_changed", e->ref);
    }
    sendBounds();
}

// The nodes, their walls and the walls mitred with those, their floors, and the doors and windows on
// the walls (placed again).
static std::vector<Elem*> around(const std::vector<Elem*>& nodes)
{
    std::vector<Elem*> r = nodes;
    for (Elem* n : nodes)
        for (Elem* w : wallsAt(n))
        {
            for (Elem* o : wallsAt(w->from)) r.push_back(o);
            for (Elem* o : wallsAt(w->to)) r.push_back(o);
        }
    for (Elem* f : live(FLOOR))
        for (Elem* n : nodes) if (has(f->ring, n)) r.push_back(f);
    for (Elem* o : live(OBJECT))
        if (o->wall && has(r, o->wall)) place(o), r.push_back(o);
    return r;
}

static void remove1(Elem* e)
{
    if (e->dead) return;
    e->dead = true;
    if (e->ref) call("plan_element_removed", e->ref);
}

// Removes e and what rests on it; walls take their doors, windows and floors, and nodes left without walls.
static void removeTree(Elem* e, std::vector<Elem*>& touched)
{
    if (e->dead) return;
    if (e->type == NODE)
    {
        for (Elem* w : wallsAt(e)) removeTree(w, touched);
        for (Elem* f : live(FLOOR)) if (has(f->ring, e)) remove1(f);
    }
    if (e->type == WALL)
    {
        for (Elem* o : live(OBJECT)) if (o->wall == e) remove1(o);
        for (Elem* f : live(FLOOR)) if (ringHasEdge(f, e->from, e->to)) remove1(f);
    }
    remove1(e);
    if (e->type == WALL)
        for (Elem* n : {e->from, e->to})
            if (wallsAt(n).empty()) remove1(n);
            else touched.push_back(n);
}

// ---- loading and clearing ----------------------------------------------------------------------
static Mat readMat(pugi::xml_node x, const char* catalog, const char* material, const char* rgb)
{
    Mat m;
    m.catalog = x.attribute(catalog).as_string();
    m.id = x.attribute(material).as_string();
    m.rgb = x.attribute(rgb).as_int(-1);
    m.source = !m.catalog.empty() ? 1 : !m.id.empty() ? 2 : x.attribute(rgb) ? 3 : 0;
    m.scale = {x.attribute("scaleX").as_float(1), x.attribute("scaleY").as_float(1)};
    m.rotation = x.attribute("rotation").as_float();
    return m;
}

static std::string trim(const std::string& s)
{
    size_t a = s.find_first_not_of(" \t\r\n");
    return a == std::string::npos ? "" : s.substr(a, s.find_last_not_of(" \t\r\n") - a + 1);
}

static void build(pugi::xml_node root)
{
    plan->unit = root.attribute("unit").as_int(2);
    plan->showMeasurements = root.attribute("showMeasurements").as_int(1);
    plan->showArea = root.attribute("showArea").as_int(1);
    for (pugi::xml_node k : root.children()) plan->nextId = std::max(plan->nextId, k.attribute("id").as_int() + 1);
    static const char* names[] = {"node", "wall", "object", "floor", "text", "measure", "image"};
    for (int type : {NODE, WALL, FLOOR, OBJECT, TEXT, MEASURE, IMAGE})
        for (pugi::xml_node x : root.children(names[type]))
        {
            Elem* e = add(type, x.attribute("id").as_int());
            e->locked = x.attribute("locked").as_int();
            e->pos = {x.attribute("x").as_float(), x.attribute("y").as_float(), x.attribute("z").as_float()};
            if (type == WALL)
            {
                e->from = byId(x.attribute("from").as_int());
                e->to = byId(x.attribute("to").as_int());
                if (!e->from || !e->to || e->from->type != NODE || e->to->type != NODE) { e->dead = true; continue; }
                e->thickness = x.attribute("thickness").as_float(200);
                e->height = x.attribute("height").as_float(2500);
                e->side = x.attribute("side").as_int(2);
                e->left = readMat(x, "leftCatalog", "leftMaterial", "leftRgb");
                e->right = readMat(x, "rightCatalog", "rightMaterial", "rightRgb");
            }
            if (type == FLOOR)
            {
                std::istringstream ids(x.attribute("nodes").as_string());
                for (int n; ids >> n;) if (Elem* node = byId(n)) e->ring.push_back(node);
                e->ceiling = x.attribute("ceiling").as_float(2500);
                e->mat = readMat(x, "catalog", "material", "rgb");
            }
            if (type == OBJECT)
            {
                e->item = x.attribute("item").as_string();
                e->conf = x.attribute("configuration").as_string();
                e->kind = x.attribute("type").as_string("(Null)");
                e->rot = x.attribute("rot").as_float();
                e->dims = {x.attribute("w").as_float(500), x.attribute("d").as_float(500), x.attribute("h").as_float(900)};
                e->flipX = x.attribute("flipX").as_int();
                e->flipY = x.attribute("flipY").as_int();
                e->color = x.attribute("color").as_int(-1);
                if ((e->configurable = !e->conf.empty()))
                {
                    e->confId = confCreate(e->conf);
                    if (!x.attribute("w") && e->confId >= 0) confDims(e->confId, e->dims);
                }
                if (isWallItem(e->kind))
                {
                    Elem* w = byId(x.attribute("wall").as_int());
                    e->wall = w && w->type == WALL ? w : nullptr;
                    attach(e);
                    if (e->wall && x.attribute("along")) e->along = x.attribute("along").as_float(), place(e);
                }
            }
            if (type == TEXT) e->text = trim(x.text().get());
            if (type == MEASURE)
                e->p1 = {x.attribute("x1").as_float(), x.attribute("y1").as_float()}, e->p2 = {x.attribute("x2").as_float(), x.attribute("y2").as_float()};
            if (type == IMAGE)
            {
                e->text = x.attribute("url").as_string();
                e->size = {x.attribute("w").as_float(1000), x.attribute("d").as_float(1000), x.attribute("h").as_float()};
                e->rot3 = {x.attribute("rx").as_float(), x.attribute("ry").as_float(), x.attribute("rz").as_float()};
            }
        }
}

static void clear()
{
    if (!plan) return;
    for (int type : {TEXT, MEASURE, IMAGE, OBJECT, FLOOR, WALL, NODE})
        for (Elem* e : live(type)) remove1(e);
    Plan* p = plan;
    plan = nullptr;
    draw = {};
    if (p->ref) call("plan_cleared", p->ref);
}

EXPORT void* loadPlanXml(const char* xml)
{
    note("loadPlanXml", xml);
    clear();
    plan = new Plan;
    std::string text = xml ? xml : "";
    for (size_t p; (p = text.find("{DATA}")) != std::string::npos;) text.replace(p, 6, dataDir());
    pugi::xml_document doc;
    if (!text.empty() && !doc.load_string(text.c_str())) call("native_log", "loadPlanXml: the plan XML cannot be read", 1);
    build(doc.document_element());
    for (int type : {NODE, WALL, FLOOR, OBJECT, TEXT, MEASURE, IMAGE})
        for (Elem* e : live(type)) announce(e);
    return plan;
}

EXPORT void clearPlan()
{
    note("clearPlan");
    clear();
}

// Sends the plan's settings once and announces configured objects once they can be built.
EXPORT void flushCatalogItemQueue()
{
    note("flushCatalogItemQueue");
    if (!plan || !plan->ref) return;
    if (!plan->settingsSent)
    {
        plan->settingsSent = true;
        call("set_planner_settings_unit", plan->unit);
        call("set_show_measurements", (int)plan->showMeasurements);
        call("set_show_room_area", (int)plan->showArea);
    }
    for (Elem* o : live(OBJECT))
    {
        if (!o->configurable || o->announced || !o->ref) continue;
        o->announced = true;
        call("plan_object_configuration_loaded", o->ref, (int)(o->confId >= 0));
    }
}

EXPORT void setReference(void* e, void* ref)
{
    if (e && e == plan) plan->ref = ref;
    else if (e) el(e).ref = ref;
}

EXPORT void* getReference(void* e) { return e && e == plan ? plan->ref : el(e).ref; }

EXPORT void getPlanBounds(void*, V3* origin, V3* size) { bounds(*origin, *size); }
EXPORT int32_t getWallCount() { return (int32_t)live(WALL).size(); }
EXPORT int32_t getImageCount() { return (int32_t)live(IMAGE).size(); }

// ---- adding, moving, removing ------------------------------------------------------------------
static Elem* newNode(V2 p)
{
    Elem* n = add(NODE);
    n->pos = v3(p);
    announce(n);
    return n;
}

static Elem* newWall(Elem* a, Elem* b)
{
    Elem* w = add(WALL);
    w->from = a, w->to = b, w->thickness = 200, w->height = 2500;
    announce(w);
    return w;
}

static Elem* newObject(const char* item, const char* type, V3 dims, V3 pos, float rot)
{
    Elem* o = add(OBJECT);
    o->item = item ? item : "";
    o->kind = type && *type ? type : "(Null)";
    o->dims = dims, o->pos = pos, o->rot = rot;
    if (isWallItem(o->kind)) attach(o);
    return o;
}

EXPORT void* addNode(V2 p)
{
    note("addNode", p);
    if (!plan) return nullptr;
    Elem* n = newNode(p);
    sendBounds();
    return n;
}

EXPORT void* addWall(void* a, void* b)
{
    note("addWall", id(a), id(b));
    if (!plan || !a || !b) return nullptr;
    Elem* w = newWall((Elem*)a, (Elem*)b);
    changed(around({w->from, w->to}));
    return w;
}

EXPORT void* addText(const char* text, V2 p)
{
    note("addText", text, p);
    if (!plan) return nullptr;
    Elem* t = add(TEXT);
    t->text = text ? text : "";
    t->pos = v3(p);
    announce(t);
    sendBounds();
    return t;
}

EXPORT void* addMeasure(V2 p1, V2 p2)
{
    note("addMeasure", p1, p2);
    if (!plan) return nullptr;
    Elem* m = add(MEASURE);
    m->p1 = p1, m->p2 = p2;
    announce(m);
    sendBounds();
    return m;
}

EXPORT void* addImage(const char* url, V3 center, V3 size, V3 rotation)
{
    note("addImage", url, center, size, rotation);
    if (!plan) return nullptr;
    Elem* i = add(IMAGE);
    i->text = url ? url : "";
    i->pos = center, i->size = size, i->rot3 = rotation;
    announce(i);
    sendBounds();
    return i;
}

EXPORT void* addPlanObject(const char* item, const char* type, V3 dims, V3 pos, float rot)
{
    note("addPlanObject", item, type, dims, pos, rot);
    if (!plan) return nullptr;
    Elem* o = newObject(item, type, dims, pos, rot);
    announce(o);
    sendBounds();
    return o->ref;
}

EXPORT void* addConfiguration(const char* configuration, const char* type, V3 dims, V3 pos, float rot)
{
    note("addConfiguration", configuration, type, dims, pos, rot);
    if (!plan) return nullptr;
    Elem* o = newObject("", type, dims, pos, rot);
    o->conf = configuration ? configuration : "";
    o->configurable = true;
    o->confId = confCreate(o->conf);
    if (o->confId >= 0) confDims(o->confId, o->dims);
    announce(o);
    sendBounds();
    return o->ref;
}

EXPORT void duplicatePlanObject(void* p, uint32_t quantity)
{
    note("duplicatePlanObject", id(p), quantity);
    if (!plan || !p) return;
    Elem* src = (Elem*)p;
    for (uint32_t i = 1; i <= quantity; i++)
    {
        Elem* o = add(OBJECT);
        int newId = o->id;
        *o = *src;
        o->id = newId, o->ref = nullptr, o->announced = false;
        float step = (src->dims.x + 100) * i;
        if (o->wall) o->along += step, place(o);
        else o->pos = v3(xy(src) + V2{std::cos(src->rot), std::sin(src->rot)} * step, src->pos.z);
        if (o->configurable) o->confId = confCreate(o->conf);
        announce(o);
    }
    sendBounds();
}

EXPORT void removeElement(void* p)
{
    note("removeElement", id(p));
    if (!plan || !p) return;
    std::vector<Elem*> touched;
    removeTree((Elem*)p, touched);
    changed(around(touched));
}

EXPORT void setPlanElementPosition(void* p, V3 pos)
{
    note("setPlanElementPosition", id(p), pos);
    Elem* e = (Elem*)p;
    if (!plan || !e) return;
    V2 to{pos.x, pos.y};
    if (e->type == NODE) e->pos = v3(to);
    if (e->type == WALL)
    {
        V2 d = to - (xy(e->from) + xy(e->to)) * 0.5f;
        e->from->pos = v3(xy(e->from) + d), e->to->pos = v3(xy(e->to) + d);
        changed(around({e->from, e->to}));
        return;
    }
    if (e->type == OBJECT)
    {
        e->pos = pos;
        if (e->wall) e->along = dot(to - xy(e->wall->from), dir(e->wall)), place(e);
    }
    if (e->type == TEXT) e->pos = v3(to);
    if (e->type == IMAGE) e->pos = pos;
    if (e->type == MEASURE)
    {
        V2 d = to - (e->p1 + e->p2) * 0.5f;
        e->p1 = e->p1 + d, e->p2 = e->p2 + d;
    }
    changed(e->type == NODE ? around({e}) : std::vector<Elem*>{e});
}

EXPORT void getPlanElementPosition(void* p, V3* out)
{
    Elem& e = el(p);
    *out = e.type == WALL && e.from ? v3((xy(e.from) + xy(e.to)) * 0.5f)
         : e.type == MEASURE ? v3((e.p1 + e.p2) * 0.5f) : e.pos;
}

static void edited(Elem* e) { changed({e}); }

EXPORT void setPlanObjectRotation(void* p, float rad)
{
    note("setPlanObjectRotation", id(p), rad);
    if (!p) return;
    el(p).rot = rad;
    edited((Elem*)p);
}

// Anchor: Center, BackLeft, BackRight, FrontLeft, FrontRight, Back, Front, Left, Right (back = -y, left = -x).
EXPORT void setPlanObjectSize(void* p, V3 dims, int32_t anchor)
{
    note("setPlanObjectSize", id(p), dims, anchor);
    if (!p || anchor < 0 || anchor > 8) return;
    Elem* o = (Elem*)p;
    static const int ax[] = {0, -1, 1, -1, 1, 0, 0, -1, 1}, ay[] = {0, -1, -1, 1, 1, -1, 1, 0, 0};
    V2 x{std::cos(o->rot), std::sin(o->rot)};
    V2 d = x * (ax[anchor] * (o->dims.x - dims.x) / 2) + leftOf(x) * (ay[anchor] * (o->dims.y - dims.y) / 2);
    o->dims = dims;
    o->pos = v3(xy(o) + d, o->pos.z);
    if (o->wall) o->along += dot(d, x), place(o);
    edited(o);
}

EXPORT void setPlanObjectFlipX(void* p, int32_t v) { note("setPlanObjectFlipX", id(p), v != 0); if (p) el(p).flipX = v, edited((Elem*)p); }
EXPORT void setPlanObjectFlipY(void* p, int32_t v) { note("setPlanObjectFlipY", id(p), v != 0); if (p) el(p).flipY = v, edited((Elem*)p); }
EXPORT void setPlanObjectColor(void* p, int32_t c) { note("setPlanObjectColor", id(p), c); if (p) el(p).color = c, edited((Elem*)p); }
EXPORT void setTextElementContent(void* p, const char* s) { note("setTextElementContent", id(p), s); if (p) el(p).text = s ? s : "", edited((Elem*)p); }
EXPORT void setMeasurePoint1(void* p, V2 v) { note("setMeasurePoint1", id(p), v); if (p) el(p).p1 = v, edited((Elem*)p); }
EXPORT void setMeasurePoint2(void* p, V2 v) { note("setMeasurePoint2", id(p), v); if (p) el(p).p2 = v, edited((Elem*)p); }
EXPORT void setImageSize(void* p, V3 v) { note("setImageSize", id(p), v); if (p) el(p).size = v, edited((Elem*)p); }
EXPORT void setImageRotation(void* p, V3 v) { note("setImageRotation", id(p), v); if (p) el(p).rot3 = v, edited((Elem*)p); }

// ---- wall drawing ------------------------------------------------------------------------------
static Elem* nodeNear(V2 p, const Elem* except)
{
    Elem* best = nullptr;
    float d = snapping ? SNAP_MM : 1;
    for (Elem* n : live(NODE))
        if (n != except && len(xy(n) - p) < d) d = len(xy(n) - p), best = n;
    return best;
}

static void extend(Elem* from)
{
    draw.node = newNode(xy(from));
    draw.wall = newWall(from, draw.node);
    changed(around({from}));
}

static void moveEnd(V2 p)
{
    Elem* n = nodeNear(p, draw.node);
    draw.node->pos = v3(n ? xy(n) : p);
    changed(around({draw.node}));
}

static void stopDrawing()
{
    if (draw.wall) remove1(draw.wall);
    if (draw.node) remove1(draw.node);
    if (draw.newStart && wallsAt(draw.start).empty()) remove1(draw.start);
    std::vector<Elem*> chain;
    for (Elem* n : draw.chain) if (!n->dead) chain.push_back(n);
    draw = {};
    changed(around(chain));
    call("stopped_drawing");
}

static void fixEnd(V2 p)
{
    moveEnd(p);
    Elem* last = draw.chain.back();
    Elem* n = nodeNear(p, draw.node);
    if (n == last || len(xy(draw.node) - xy(last)) < 1) return;
    if (!n)
    {
        draw.chain.push_back(draw.node);
        extend(draw.node);
        return;
    }
    draw.wall->to = n; // joins an existing node
    remove1(draw.node);
    draw.node = nullptr;
    if (n == draw.start && draw.chain.size() >= 3)
    {
        Elem* f = add(FLOOR);
        f->ring = draw.chain;
        announce(f);
        draw.wall = nullptr;
        stopDrawing();
        return;
    }
    draw.chain.push_back(n);
    extend(n);
}

EXPORT int32_t beginDrawing(V2 p)
{
    note("beginDrawing", p);
    if (!plan || draw.start) return 0;
    call("started_drawing");
    Elem* s = nodeNear(p, nullptr);
    draw.newStart = !s;
    draw.start = s ? s : newNode(p);
    draw.chain = {draw.start};
    extend(draw.start);
    moveEnd(p);
    return 1;
}

EXPORT int32_t currentDrawingPosition(V2 p)
{
    note("currentDrawingPosition", p);
    if (!draw.node) return 0;
    moveEnd(p);
    return 1;
}

EXPORT int32_t forceNode(V2 p)
{
    note("forceNode", p);
    if (!draw.node) return 0;
    fixEnd(p);
    return 1;
}

EXPORT int32_t endDrawing(V2 p)
{
    note("endDrawing", p);
    if (!draw.node) return 0;
    fixEnd(p);
    if (draw.start) stopDrawing();
    return 1;
}

EXPORT int32_t cancelDrawing()
{
    note("cancelDrawing");
    if (!draw.start) return 0;
    stopDrawing();
    return 1;
}

// ---- getters -----------------------------------------------------------------------------------
EXPORT int32_t getNodeId(void* p) { return el(p).id; }
EXPORT int32_t getNodeWallCount(void* p) { return p ? (int32_t)wallsAt((Elem*)p).size() : 0; }
EXPORT float getNodeMaxHeight(void* p)
{
    float h = 0;
    if (p) for (Elem* w : wallsAt((Elem*)p)) h = std::max(h, w->height);
    return h;
}

EXPORT void getWallCornerFromLeft(void* p, V2* out) { *out = corner(&el(p), false, 1); }
EXPORT void getWallCornerFromRight(void* p, V2* out) { *out = corner(&el(p), false, -1); }
EXPORT void getWallCornerToLeft(void* p, V2* out) { *out = corner(&el(p), true, 1); }
EXPORT void getWallCornerToRight(void* p, V2* out) { *out = corner(&el(p), true, -1); }
EXPORT void* getWallFrom(void* p) { return el(p).from ? el(p).from->ref : nullptr; }
EXPORT void* getWallTo(void* p) { return el(p).to ? el(p).to->ref : nullptr; }
EXPORT float getWallHeight(void* p) { return el(p).height; }
EXPORT float getWallThickness(void* p) { return el(p).thickness; }
EXPORT float getWallAngle(void* p) { return el(p).from ? std::atan2(dir(&el(p)).y, dir(&el(p)).x) : 0; }
EXPORT void getWallCenter(void* p, V2* out) { *out = el(p).from ? (xy(el(p).from) + xy(el(p).to)) * 0.5f : V2{}; }
EXPORT int32_t getWallPreferredSide(void* p) { return el(p).side; }
EXPORT float getWallLength(void* p, int32_t side) { return wallLen(&el(p), side); }

static std::vector<Elem*> attached(void* p)
{
    std::vector<Elem*> r;
    for (Elem* o : live(OBJECT)) if (p && o->wall == p) r.push_back(o);
    return r;
}
EXPORT int32_t getWallAttachedPlanObjectsCount(void* p) { return (int32_t)attached(p).size(); }
EXPORT int32_t getWallAttachedPlanObjects(void* p, void** out)
{
    for (Elem* o : attached(p)) *out++ = o->ref;
    return 1;
}

EXPORT uint8_t getWallLeftMaterialSourceType(void* p) { return el(p).left.source; }
EXPORT char* getWallLeftMaterialCatalogItemId(void* p) { return dup(el(p).left.catalog); }
EXPORT char* getWallLeftMaterialId(void* p) { return dup(el(p).left.id); }
EXPORT int32_t getWallLeftMaterialRgbValue(void* p) { return el(p).left.rgb; }
EXPORT uint8_t getWallRightMaterialSourceType(void* p) { return el(p).right.source; }
EXPORT char* getWallRightMaterialCatalogItemId(void* p) { return dup(el(p).right.catalog); }
EXPORT char* getWallRightMaterialId(void* p) { return dup(el(p).right.id); }
EXPORT int32_t getWallRightMaterialRgbValue(void* p) { return el(p).right.rgb; }

EXPORT uint8_t getFloorMaterialSourceType(void* p) { return el(p).mat.source; }
EXPORT char* getFloorMaterialCatalogItemId(void* p) { return dup(el(p).mat.catalog); }
EXPORT char* getFloorMaterialId(void* p) { return dup(el(p).mat.id); }
EXPORT int32_t getFloorMaterialRgbValue(void* p) { return el(p).mat.rgb; }
EXPORT void getFloorMaterialScale(void* p, V2* out) { *out = el(p).mat.scale; }
EXPORT float getFloorMaterialRotation(void* p) { return el(p).mat.rotation; }
EXPORT float getFloorArea(void* p) { return std::fabs(area2(ringPoints(&el(p)))) / 2; }
EXPORT float getCeilingHeight(void* p) { return el(p).ceiling; }

// The centroid of the floor's largest triangle.
EXPORT float getFloorRandomPointInside(void* p, V2* out)
{
    std::vector<V2> v = ringPoints(&el(p));
    std::vector<int32_t> t = triangulate(v);
    float best = -1;
    *out = {};
    for (size_t i = 0; i + 2 < t.size(); i += 3)
    {
        V2 a = v[t[i]], b = v[t[i + 1]], c = v[t[i + 2]];
        if (cross(b - a, c - a) > best) best = cross(b - a, c - a), *out = (a + b + c) * (1.f / 3);
    }
    return best / 2;
}

EXPORT void requestWallMesh2d(void* p)
{
    note("requestWallMesh2d", id(p));
    Elem* w = (Elem*)p;
    if (!w || !w->ref || !w->from) return;
    static const int32_t quad[] = {0, 1, 2, 0, 2, 3};
    if (w->thickness <= 0)
    {
        V2 line[] = {xy(w->from), xy(w->to)};
        call("update_mesh_2d", w->ref, (const V2*)line, 2, quad, 0);
        return;
    }
    V2 v[] = {corner(w, false, -1), corner(w, true, -1), corner(w, true, 1), corner(w, false, 1)};
    call("update_mesh_2d", w->ref, (const V2*)v, 4, quad, 6);
}

EXPORT void requestFloorMesh2d(void* p)
{
    note("requestFloorMesh2d", id(p));
    Elem* f = (Elem*)p;
    if (!f || !f->ref || f->ring.size() < 3) return;
    std::vector<V2> v = ringPoints(f);
    std::vector<int32_t> t = triangulate(v);
    call("update_mesh_2d", f->ref, (const V2*)v.data(), (int)v.size(), (const int32_t*)t.data(), (int)t.size());
}

EXPORT int32_t getPlanObjectIsConstruction(void*) { return 0; }
EXPORT int32_t getPlanElementIsValid(void* p) { return el(p).type != WALL || wallLen(&el(p), 2) >= 1; }
EXPORT int32_t getPlanElementIsLocked(void* p) { return el(p).locked; }
EXPORT char* getPlanObjectObjectType(void* p) { return dup(el(p).kind); }
EXPORT int32_t getPlanObjectConfigurable(void* p) { return el(p).configurable; }
EXPORT int32_t getPlanObjectConfigurationId(void* p) { return el(p).confId; }
EXPORT int32_t getPlanObjectConfigurationLoaded(void* p) { return el(p).announced && el(p).confId >= 0; }
EXPORT char* getPlanObjectCatalogItemId(void* p) { return dup(el(p).item); }
EXPORT void* getPlanObjectWall(void* p) { return el(p).wall ? el(p).wall->ref : nullptr; }
EXPORT float getPlanObjectRotation(void* p) { return el(p).rot; }
EXPORT void getPlanObjectDimensions(void* p, V3* out) { *out = el(p).dims; }
EXPORT int32_t getPlanObjectFlipX(void* p) { return el(p).flipX; }
EXPORT int32_t getPlanObjectFlipY(void* p) { return el(p).flipY; }
EXPORT int32_t getPlanObjectColor(void* p) { return el(p).color; }
EXPORT char* getTextElementContent(void* p) { return dup(el(p).text); }
EXPORT void getMeasurePoint1(void* p, V2* out) { *out = el(p).p1; }
EXPORT void getMeasurePoint2(void* p, V2* out) { *out = el(p).p2; }
EXPORT char* getImageUrl(void* p) { return dup(el(p).text); }
EXPORT void getImagePosition(void* p, V3* out) { *out = el(p).pos; }
EXPORT void getImageSize(void* p, V3* out) { *out = el(p).size; }
EXPORT void getImageRotation(void* p, V3* out) { *out = el(p).rot3; }

// ---- distances ---------------------------------------------------------------------------------
EXPORT float getMaxDistToBorderForPlanObject(void*)
{
    V3 o, s;
    bounds(o, s);
    return std::sqrt(s.x * s.x + s.y * s.y);
}

// From the middle of the object's side (it faces -y: Back +y, Left +x, Right -x, Front -y) outwards
// to the nearest wall face; maxDist when there is none.
EXPORT float getDistToNextWallOnSide(void* p, int32_t side, float maxDist)
{
    Elem& o = el(p);
    V2 x{std::cos(o.rot), std::sin(o.rot)}, y = leftOf(x);
    V2 d = side == 0 ? y : side == 1 ? x : side == 2 ? x * -1 : y * -1;
    V2 s = xy(&o) + d * ((side == 1 || side == 2 ? o.dims.x : o.dims.y) / 2);
    float best = maxDist;
    for (Elem* w : live(WALL))
    {
        V2 c[] = {corner(w, false, -1), corner(w, true, -1), corner(w, true, 1), corner(w, false, 1)};
        for (int k = 0; k < 4; k++)
        {
            V2 a = c[k], e = c[(k + 1) % 4] - a;
            float den = cross(d, e);
            if (std::fabs(den) < 1e-6f) continue;
            float t = cross(a - s, e) / den, u = cross(a - s, d) / den;
            if (t >= 0 && u >= 0 && u <= 1) best = std::min(best, t);
        }
    }
    return best;
}

// Along the wall from the object's Left (1, to-end) or Right (2, from-end) edge to the wall's end on wallSide.
EXPORT float getDistAlongWallOnSide(void* p, int32_t objectSide, int32_t wallSide)
{
    Elem& o = el(p);
    Elem* w = o.wall;
    if (!w) return 0;
    V2 a = xy(w->from), d = dir(w);
    float lo = 0, hi = wallLen(w, 2);
    if (wallSide != 2)
    {
        int s = wallSide == 0 ? 1 : -1;
        lo = dot(corner(w, false, s) - a, d), hi = dot(corner(w, true, s) - a, d);
    }
    return objectSide == 2 ? o.along - o.dims.x / 2 - lo : objectSide == 1 ? hi - o.along - o.dims.x / 2 : 0;
}

// ---- units -------------------------------------------------------------------------------------
static std::string num(float v, int decimals)
{
    char b[32];
    snprintf(b, sizeof b, "%.*f", decimals, v);
    return b;
}

// Unit 1 inch/feet, 2 mm, 3 cm; format 0 number only, 1 long (finer), 2 short.
EXPORT char* formatMMValueToUnitString(float mm, int32_t unit, int32_t type)
{
    if (unit != 1)
    {
        std::string s = num(unit == 3 ? mm / 10 : mm, (unit == 3) + (type == 1));
        return dup(type ? s + (unit == 3 ? " cm" : " mm") : s);
    }
    float in = std::fabs(mm) / 25.4f;
    if (type == 0) return dup(num(mm / 25.4f, 1));
    int ft = (int)(in / 12);
    std::string rest = num(in - ft * 12, type == 1);
    if (atof(rest.c_str()) >= 12) ft++, rest = num(0, type == 1);
    return dup((mm < 0 ? "-" : "") + std::to_string(ft) + "' " + rest + "\"");
}

EXPORT char* formatMMValueWithReqMaxLength(float mm, int32_t unit, int32_t maxLength)
{
    char* s = formatMMValueToUnitString(mm, unit, 2);
    if ((int)strlen(s) <= maxLength) return s;
    free(s);
    return formatMMValueToUnitString(mm, unit, 0);
}

EXPORT char* formatSquareMMValueToUnitString(float mm2, int32_t unit)
{
    return dup(unit == 1 ? num(mm2 / 92903.04f, 1) + " ft²" : num(mm2 / 1e6f, 2) + " m²");
}

// Numbers each with an optional unit (mm, cm, m, ft or ', in or "); a bare number is in `unit`
// (inches for inch/feet). "4' 6"", "450 mm", "45", "1,5 m".
static bool parseUnit(const char* text, int32_t unit, float& mm)
{
    static const struct { const char* name; float mm; } units[] = {
        {"mm", 1}, {"cm", 10}, {"m", 1000}, {"ft", 304.8f}, {"'", 304.8f}, {"in", 25.4f}, {"\"", 25.4f}};
    std::string t = text ? text : "";
    std::replace(t.begin(), t.end(), ',', '.');
    const char* c = t.c_str();
    int count = 0;
    for (mm = 0;; count++)
    {
        while (isspace((unsigned char)*c)) c++;
        if (!*c) return count > 0;
        char* e;
        float v = strtof(c, &e), f = unit == 1 ? 25.4f : unit == 3 ? 10 : 1;
        if (e == c) return false;
        for (c = e; isspace((unsigned char)*c); c++) {}
        for (auto& u : units)
            if (!strncmp(c, u.name, strlen(u.name))) { f = u.mm, c += strlen(u.name); break; }
        mm += v * f;
    }
}

EXPORT int32_t isParseableUnitString(const char* text, int32_t unit)
{
    float mm;
    return parseUnit(text, unit, mm);
}

EXPORT float parseMMValueFromUnitString(const char* text, int32_t unit)
{
    float mm;
    return parseUnit(text, unit, mm) ? mm : 0;
}

// ---- requests without a model change -----------------------------------------------------------
EXPORT void onPlanElementSelected(void*) { note("onPlanElementSelected"); }
EXPORT void requestInspector(void* p) { note("requestInspector", id(p)); }
EXPORT void deactivateAllSnappingActivity() { note("deactivateAllSnappingActivity"); snapping = false; }
EXPORT void reactivateAllSnappingActivity() { note("reactivateAllSnappingActivity"); snapping = true; }
EXPORT void setViewSnapDist(float d) { note("setViewSnapDist", d); }
EXPORT void setZoomFactor(float z) { note("setZoomFactor", z); }
EXPORT void endInteraction() { note("endInteraction"); sendBounds(); }

EXPORT void requestIsolationMode(void* p)
{
    note("requestIsolationMode", id(p));
    if (p && el(p).ref) call("isolate_object", el(p).ref, 1);
}

EXPORT void requestQuitIsolation()
{
    note("requestQuitIsolation");
    call("quit_isolation");
}
