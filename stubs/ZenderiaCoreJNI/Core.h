// Stand-in for the native core library ZenderiaCoreJNI: declarations shared by its three source files.
#pragma once
#include <cstdint>
#include <cmath>
#include <string>
#include <vector>
#include <pugixml.hpp>

#define EXPORT extern "C" __attribute__((visibility("default")))

struct V2 { float x, y; };
struct V3 { float x, y, z; };
inline V2 operator+(V2 a, V2 b) { return {a.x + b.x, a.y + b.y}; }
inline V2 operator-(V2 a, V2 b) { return {a.x - b.x, a.y - b.y}; }
inline V2 operator*(V2 a, float s) { return {a.x * s, a.y * s}; }
inline float dot(V2 a, V2 b) { return a.x * b.x + a.y * b.y; }
inline float cross(V2 a, V2 b) { return a.x * b.y - a.y * b.x; }
inline float len(V2 a) { return std::sqrt(dot(a, a)); }

// One registered managed callback: its name and delegate type as the init lists give them (sig is
// the delegate name without "delegate_"), the element layout of each array argument, the pointer.
struct Cb { const char* name; const char* sig; const char* layout = ""; void* fn = nullptr; };
Cb& cb(const char* name);
template<class... A> void call(const char* name, A... a)
{
    Cb& c = cb(name);
    if (c.fn) ((void (*)(A...))c.fn)(a...);
}

// Output: one line to stdout (flushed; `shown` instead when given) and to the log standin_take_output returns.
void out(const std::string& line, const std::string& shown = "");
std::string fmt(int v);
std::string fmt(unsigned v);
std::string fmt(float v);
std::string fmt(bool v);
std::string fmt(const char* v);
std::string fmt(V2 v);
std::string fmt(V3 v);
template<class... A> void note(const char* name, A... a)
{
    std::string s = std::string(name) + "(";
    int i = 0;
    ((s += (i++ ? ", " : "") + fmt(a)), ...);
    out(s + ")");
}

// Data folder and files.
std::string dataDir();
bool readFile(const std::string& path, std::string& text);
bool readData(const std::string& rel, std::string& text); // file in the data folder, {DATA} expanded
char* dup(const std::string& s);

// Planner (Planner.cpp) for the other parts.
void* planRefOf(const std::string& id); // reference of element `id` or of "plan"; nullptr if unknown

// Configurator (Configurator.cpp) for the other parts.
int confCreate(const std::string& configuration, int objectId = -1); // new configured object, -1 if unknown
bool confDims(int objectId, V3& dims);
void confSetPlanObject(int objectId);
void confContentLoaded();
