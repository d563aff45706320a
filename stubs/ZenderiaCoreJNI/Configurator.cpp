// Stand-in for the native core library ZenderiaCoreJNI: the configurator, configured objects made of
// docked box components, read from data/configurations.xml:
// <configurations>
//   <configuration id="1" name="sideboard">        one configured object; its first component is the root
//     <component id="1" w="1600" d="400" h="100" material="anthracite">   a box from (-w/2,-d/2,0) to (w/2,d/2,h)
//       <socket id="1" kind="stack" x="-400" y="0" z="100"/>   where a component's plug of the same kind docks
//     </component>
//     <component id="2" parent="1" dock="1" w="800" d="400" h="600" material="oak">   docked at socket `dock`
//       <plug id="1" kind="stack" x="0" y="0" z="0"/>          the point of this component that docks
//     </component>
//   </configuration>
//   <component id="900" .../>   a free component, built by requestPlanComponentConstruction
// </configurations>
// Lengths in mm, z up, in the parent component's space; a docked component sits at its socket minus its
// plug. Parents come before their children. A configuration string names a configuration by id or
// name; instances get object ids from 100 and component ids from 1000 on. requestPlanComponentConstruction
// of an unknown id builds the free component with that id, else the first free component under that id.
#include "Core.h"
#include <algorithm>
#include <map>

struct Dock { int id; std::string kind; bool plug; V3 pos; };
struct Comp { int id = 0, parent = 0, dock = 0, object = -1; V3 pos{}, dims{}; std::string material; std::vector<Dock> docks; bool created = false; };
struct Obj { int id = 0, root = 0; bool constructed = false; };
struct DockPairToPoint { int32_t parentId, parentDockId, childId, childDockId; V3 position, rotation; };

static std::map<int, Comp> comps;
static std::map<int, Obj> objs;
static int nextComp = 1000, nextObj = 100, nextPreview = 5000, pendingObject = -1;

static V3 operator+(V3 a, V3 b) { return {a.x + b.x, a.y + b.y, a.z + b.z}; }
static V3 operator-(V3 a, V3 b) { return {a.x - b.x, a.y - b.y, a.z - b.z}; }

static bool templates(pugi::xml_document& root)
{
    std::string text;
    return readData("configurations.xml", text) && root.load_string(text.c_str());
}

static Comp make(pugi::xml_node x, int id)
{
    Comp c;
    c.id = id;
    c.dims = {x.attribute("w").as_float(500), x.attribute("d").as_float(500), x.attribute("h").as_float(500)};
    c.material = x.attribute("material").as_string();
    for (pugi::xml_node d : x.children())
    {
        std::string name = d.name();
        if (name == "socket" || name == "plug")
            c.docks.push_back({d.attribute("id").as_int(), d.attribute("kind").as_string(), name == "plug", {d.attribute("x").as_float(), d.attribute("y").as_float(), d.attribute("z").as_float()}});
    }
    return c;
}

static const Dock* findDock(const Comp& c, int id, const std::string& kind, bool plug)
{
    for (const Dock& d : c.docks) if (d.plug == plug && (id ? d.id == id : d.kind == kind)) return &d;
    return nullptr;
}

// The component and everything docked below it, parents first.
static void tree(int id, std::vector<int>& r)
{
    r.push_back(id);
    for (auto& [k, c] : comps) if (c.parent == id) tree(k, r);
}

// The object's components, root first; none when its root was deleted.
static std::vector<int> objectTree(int objectId)
{
    std::vector<int> r;
    if (objs.count(objectId) && objs[objectId].root) tree(objs[objectId].root, r);
    return r;
}

static V3 rootPos(int id)
{
    V3 p{};
    for (auto it = comps.find(id); it != comps.end() && it->second.parent; it = comps.find(it->second.parent)) p = p + it->second.pos;
    return p;
}

int confCreate(const std::string& configuration, int objectId)
{
    pugi::xml_document root;
    pugi::xml_node conf;
    if (templates(root))
        for (pugi::xml_node k : root.document_element().children("configuration"))
            if (k.attribute("id").as_string() == configuration || k.attribute("name").as_string() == configuration) conf = k;
    if (!conf) return -1;
    if (objectId < 0)
    {
        while (objs.count(nextObj)) nextObj++;
        objectId = nextObj++;
    }
    Obj o;
    o.id = objectId;
    std::map<int, int> ids;
    for (pugi::xml_node k : conf.children("component"))
    {
        Comp c = make(k, nextComp++);
        ids[k.attribute("id").as_int()] = c.id;
        c.object = objectId;
        if (k.attribute("parent").as_int() && comps.count(ids[k.attribute("parent").as_int()]))
        {
            c.parent = ids[k.attribute("parent").as_int()], c.dock = k.attribute("dock").as_int();
            const Dock* s = findDock(comps[c.parent], c.dock, "", false);
            const Dock* p = s ? findDock(c, 0, s->kind, true) : nullptr;
            if (p) c.pos = s->pos - p->pos;
        }
        else if (!o.root) o.root = c.id;
        comps[c.id] = c;
    }
    objs[objectId] = o;
    return objectId;
}

bool confDims(int objectId, V3& dims)
{
    std::vector<int> ids = objectTree(objectId);
    if (ids.empty()) return false;
    V3 lo{1e30f, 1e30f, 1e30f}, hi{-1e30f, -1e30f, -1e30f};
    for (int id : ids)
    {
        const Comp& c = comps[id];
        V3 p = rootPos(id), a = p - V3{c.dims.x / 2, c.dims.y / 2, 0}, b = p + V3{c.dims.x / 2, c.dims.y / 2, c.dims.z};
        lo = {std::min(lo.x, a.x), std::min(lo.y, a.y), std::min(lo.z, a.z)};
        hi = {std::max(hi.x, b.x), std::max(hi.y, b.y), std::max(hi.z, b.z)};
    }
    dims = hi - lo;
    return true;
}

// begin_construction, one box mesh (24 vertices with normals and uvs, counter-clockwise outside), end_construction.
static void bake(const Comp& c, int target)
{
    V3 v[24], n[24];
    V2 uv[24];
    int32_t idx[36];
    for (int f = 0; f < 6; f++)
    {
        int a = f / 2, s = f % 2 ? -1 : 1;
        for (int k = 0; k < 4; k++)
        {
            int i = k == 1 || k == 2 ? 1 : -1, j = k >= 2 ? 1 : -1;
            if (s < 0) std::swap(i, j);
            float p[3], nn[3] = {0, 0, 0};
            p[a] = (float)s, p[(a + 1) % 3] = (float)i, p[(a + 2) % 3] = (float)j, nn[a] = (float)s;
            v[f * 4 + k] = {p[0] * c.dims.x / 2, p[1] * c.dims.y / 2, (p[2] + 1) * c.dims.z / 2};
            n[f * 4 + k] = {nn[0], nn[1], nn[2]};
            uv[f * 4 + k] = {(i + 1) / 2.f, (j + 1) / 2.f};
        }
        int32_t q[] = {0, 1, 2, 0, 2, 3};
        for (int k = 0; k < 6; k++) idx[f * 6 + k] = f * 4 + q[k];
    }
    call("begin_construction", target);
    call("add_baked_mesh", target, c.material.c_str(), (const V3*)v, 24, (const int32_t*)idx, 36, (const V2*)uv, 24, (const V3*)n, 24);
    call("end_construction", target);
}

void confSetPlanObject(int objectId)
{
    pendingObject = objectId;
    objs.erase(objectId);
    for (auto it = comps.begin(); it != comps.end();) it = it->second.object == objectId ? comps.erase(it) : std::next(it);
    confCreate(std::to_string(objectId), objectId);
}

void confContentLoaded()
{
    int id = pendingObject;
    pendingObject = -1;
    if (id < 0) return;
    if (!objs.count(id))
    {
        call("configuration_loading_error_by_object_id", id);
        return;
    }
    call("configuration_loaded", id, objs[id].root);
}

EXPORT int32_t getPlanComponentTransform(int32_t id, V3* pos, V3* euler, V3* dims)
{
    Comp c = comps.count(id) ? comps[id] : Comp();
    *pos = c.pos, *euler = {}, *dims = c.dims;
    return c.id != 0;
}

EXPORT int32_t getConfigurablePlanObjectDimensions(int32_t objectId, V3* dims)
{
    *dims = {};
    return confDims(objectId, *dims);
}

EXPORT int32_t getPlanObjectIdConfigurationLoaded(int32_t objectId) { return objs.count(objectId); }

// One preview per free socket of the object's other components that a plug of the component fits.
EXPORT void requestPreviewGeometry(int32_t componentId, int32_t objectId)
{
    note("requestPreviewGeometry", componentId, objectId);
    std::vector<int> own, all = objectTree(objectId);
    if (comps.count(componentId)) tree(componentId, own);
    else all.clear();
    for (int pid : all)
    {
        if (std::find(own.begin(), own.end(), pid) != own.end()) continue;
        Comp parent = comps[pid], child = comps[componentId];
        for (const Dock& s : parent.docks)
        {
            bool taken = s.plug;
            for (auto& [k, c] : comps) taken |= k != componentId && c.parent == pid && c.dock == s.id;
            const Dock* p = taken ? nullptr : findDock(child, 0, s.kind, true);
            if (!p) continue;
            int preview = nextPreview++;
            DockPairToPoint pair{pid, s.id, componentId, p->id, rootPos(pid) + s.pos - p->pos, {}};
            call("add_dock_preview", componentId, preview);
            bake(child, preview);
            call("set_preview_point_associations", preview, (const DockPairToPoint*)&pair, 1);
        }
    }
    call("preview_construction_done", componentId, objectId);
}

EXPORT void requestDockComponent(int32_t child, int32_t childDock, int32_t parent, int32_t parentDock, V3 pos)
{
    note("requestDockComponent", child, childDock, parent, parentDock, pos);
    if (!comps.count(child) || !comps.count(parent)) return;
    Comp& c = comps[child];
    c.parent = parent, c.dock = parentDock, c.pos = pos;
    std::vector<int> ids;
    tree(child, ids);
    int object = comps[parent].object;
    for (int id : ids) comps[id].object = object;
    call("dock_component", child, parent, pos, V3{});
    if (objs.count(object)) call("plan_object_updated", object), call("plan_object_configuration_updated", object);
}

EXPORT void requestDeleteComponent(int32_t id)
{
    note("requestDeleteComponent", id);
    if (!comps.count(id)) return;
    int object = comps[id].object;
    std::vector<int> ids;
    tree(id, ids);
    for (auto it = ids.rbegin(); it != ids.rend(); ++it)
    {
        comps.erase(*it);
        call("delete_component", *it);
    }
    if (objs.count(object) && objs[object].root == id) objs[object].root = 0;
    if (objs.count(object)) call("plan_object_updated", object), call("plan_object_configuration_updated", object);
}

EXPORT void requestPlanComponentConstruction(int32_t id)
{
    note("requestPlanComponentConstruction", id);
    pugi::xml_document root;
    if (!comps.count(id) && templates(root))
    {
        pugi::xml_node free;
        for (pugi::xml_node k : root.document_element().children("component"))
            if (!free || k.attribute("id").as_int() == id) free = k;
        if (free) comps[id] = make(free, id);
    }
    if (!comps.count(id)) return;
    Comp c = comps[id];
    if (!c.created)
    {
        comps[id].created = true;
        call("create_component", id, c.pos, V3{}, c.parent);
    }
    bake(c, id);
}

// Creates the object's components the first time, then bakes them.
EXPORT void requestPlanObjectConstruction(int32_t objectId)
{
    note("requestPlanObjectConstruction", objectId);
    if (!objs.count(objectId)) return;
    std::vector<int> ids = objectTree(objectId);
    if (!objs[objectId].constructed)
    {
        objs[objectId].constructed = true;
        for (int id : ids)
        {
            Comp c = comps[id];
            comps[id].created = true;
            if (id == objs[objectId].root) call("create_root_component", id, V3{}, V3{}, objectId);
            else call("create_component", id, c.pos, V3{}, c.parent);
        }
    }
    for (int id : ids) if (comps.count(id)) bake(Comp(comps[id]), id);
    call("on_plan_object_construction_done", objectId);
}

EXPORT void clearSelection() { note("clearSelection"); }

EXPORT void requestSelectObject(int32_t objectId)
{
    note("requestSelectObject", objectId);
    call("select_object", objectId);
}

EXPORT void requestSelectComponent(int32_t id)
{
    note("requestSelectComponent", id);
    call("select_component", id);
}

EXPORT void requestDeactivateDockHints()
{
    note("requestDeactivateDockHints");
    call("deactivate_dock_hints");
}
